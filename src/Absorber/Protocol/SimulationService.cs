#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Absorber.Protocol {
  /// <summary>
  /// Holds only static, read-only state, so nothing here is per call, and the shared fields can be
  /// read from any thread once the type initializer has run. Static initializers run in textual
  /// order, which is why the marshallers come before the Method fields that use them. If a Method
  /// field were moved above its marshallers, it would capture null marshallers.
  /// </summary>
  public static class SimulationService
  {
    /// <summary>
    /// gRPC builds a method's full name as "/" + service name + "/" + method name, so PlayScenario
    /// travels as "/osproto.common.SimulationService/PlayScenario". A client and a server only
    /// reach each other's methods when both use this exact string, including the package prefix and
    /// its case.
    /// </summary>
    static readonly string __ServiceName = "osproto.common.SimulationService";

    /// <summary>
    /// Each marshaller is a serializer and deserializer pair. Outgoing messages become a byte array
    /// through ToByteArray, and incoming bytes are read by the message type's static parser. Bytes
    /// that are not a valid message make ParseFrom throw, so a malformed payload fails the call
    /// instead of producing a half-filled request.
    /// </summary>
    static readonly grpc::Marshaller<global::Absorber.Protocol.PlayScenarioRequest> __Marshaller_osproto_common_PlayScenarioRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.PlayScenarioRequest.Parser.ParseFrom);
    /// <summary>
    /// This one marshaller serves as the response marshaller for all ten methods, so any change to
    /// GenericResponse's shape affects every call at the same time.
    /// </summary>
    static readonly grpc::Marshaller<global::Absorber.Protocol.GenericResponse> __Marshaller_osproto_common_GenericResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.GenericResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Absorber.Protocol.PauseScenarioRequest> __Marshaller_osproto_common_PauseScenarioRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.PauseScenarioRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Absorber.Protocol.StopScenarioRequest> __Marshaller_osproto_common_StopScenarioRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.StopScenarioRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Absorber.Protocol.RestartScenarioRequest> __Marshaller_osproto_common_RestartScenarioRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.RestartScenarioRequest.Parser.ParseFrom);
    /// <summary>
    /// A Marshaller is typed to a single message class, so every request type needs its own field.
    /// SpawnObject and SpawnMultiObjects therefore cannot share one, even if their requests look
    /// alike.
    /// </summary>
    static readonly grpc::Marshaller<global::Absorber.Protocol.SpawnObjectRequest> __Marshaller_osproto_common_SpawnObjectRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.SpawnObjectRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Absorber.Protocol.SpawnMultiObjectsRequest> __Marshaller_osproto_common_SpawnMultiObjectsRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.SpawnMultiObjectsRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Absorber.Protocol.MoveObjectRequest> __Marshaller_osproto_common_MoveObjectRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.MoveObjectRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Absorber.Protocol.DespawnObjectRequest> __Marshaller_osproto_common_DespawnObjectRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.DespawnObjectRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Absorber.Protocol.IsAliveRequest> __Marshaller_osproto_common_IsAliveRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.IsAliveRequest.Parser.ParseFrom);
    /// <summary>
    /// Adding a call takes several matching pieces: a marshaller here, a Method field, a virtual in
    /// the base class, the four client overloads, and entries in both BindService overloads. A
    /// piece left out on either side leaves that call unreachable from there.
    /// </summary>
    static readonly grpc::Marshaller<global::Absorber.Protocol.ArtilleryStrikeRequest> __Marshaller_osproto_common_ArtilleryStrikeRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.ArtilleryStrikeRequest.Parser.ParseFrom);

    /// <summary>
    /// MethodType.Unary means exactly one request message and one response message per call, with
    /// no streaming either way. The "PlayScenario" string is the wire route segment, not the C#
    /// member name. Renaming C# members leaves the wire name as it is, but editing the string
    /// breaks compatibility with peers that still use the old one.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.PlayScenarioRequest, global::Absorber.Protocol.GenericResponse> __Method_PlayScenario = new grpc::Method<global::Absorber.Protocol.PlayScenarioRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "PlayScenario",
        __Marshaller_osproto_common_PlayScenarioRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// Follows the same pattern as PlayScenario: the PauseScenario request is written with its own
    /// marshaller, and the reply is read with the shared GenericResponse marshaller.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.PauseScenarioRequest, global::Absorber.Protocol.GenericResponse> __Method_PauseScenario = new grpc::Method<global::Absorber.Protocol.PauseScenarioRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "PauseScenario",
        __Marshaller_osproto_common_PauseScenarioRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// Its full route is "/osproto.common.SimulationService/StopScenario", built from the service
    /// name field and this string.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.StopScenarioRequest, global::Absorber.Protocol.GenericResponse> __Method_StopScenario = new grpc::Method<global::Absorber.Protocol.StopScenarioRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "StopScenario",
        __Marshaller_osproto_common_StopScenarioRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// RestartScenario is its own route. A client call sends one RestartScenarioRequest in one
    /// round trip, and nothing in this code chains other calls to it.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.RestartScenarioRequest, global::Absorber.Protocol.GenericResponse> __Method_RestartScenario = new grpc::Method<global::Absorber.Protocol.RestartScenarioRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "RestartScenario",
        __Marshaller_osproto_common_RestartScenarioRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// Describes single-object spawning. The request and response types fixed here must match the
    /// generic arguments used in the client calls and the server delegate that refer to this field.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.SpawnObjectRequest, global::Absorber.Protocol.GenericResponse> __Method_SpawnObject = new grpc::Method<global::Absorber.Protocol.SpawnObjectRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SpawnObject",
        __Marshaller_osproto_common_SpawnObjectRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// Being unary, a batch travels as one SpawnMultiObjectsRequest and gets a single
    /// GenericResponse for the whole batch, not one per object.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.SpawnMultiObjectsRequest, global::Absorber.Protocol.GenericResponse> __Method_SpawnMultiObjects = new grpc::Method<global::Absorber.Protocol.SpawnMultiObjectsRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SpawnMultiObjects",
        __Marshaller_osproto_common_SpawnMultiObjectsRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// MoveObject uses the same unary shape as the others. The Method object is immutable and
    /// shared, so concurrent calls can use it without locking.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.MoveObjectRequest, global::Absorber.Protocol.GenericResponse> __Method_MoveObject = new grpc::Method<global::Absorber.Protocol.MoveObjectRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "MoveObject",
        __Marshaller_osproto_common_MoveObjectRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// DespawnObject's route is "/osproto.common.SimulationService/DespawnObject". The server
    /// routes by this full string, not by the request type.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.DespawnObjectRequest, global::Absorber.Protocol.GenericResponse> __Method_DespawnObject = new grpc::Method<global::Absorber.Protocol.DespawnObjectRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DespawnObject",
        __Marshaller_osproto_common_DespawnObjectRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// IsAlive is still a full unary call with a GenericResponse reply. A caller gets either that
    /// response or an RpcException carrying the failing status.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.IsAliveRequest, global::Absorber.Protocol.GenericResponse> __Method_IsAlive = new grpc::Method<global::Absorber.Protocol.IsAliveRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "IsAlive",
        __Marshaller_osproto_common_IsAliveRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// This is the last of the ten descriptors. BindService registers them in the same order as
    /// they are declared here.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.ArtilleryStrikeRequest, global::Absorber.Protocol.GenericResponse> __Method_ArtilleryStrike = new grpc::Method<global::Absorber.Protocol.ArtilleryStrikeRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ArtilleryStrike",
        __Marshaller_osproto_common_ArtilleryStrikeRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // The index is positional: it takes the fourth service in CommonReflection's file
      // descriptor, in declaration order. If the services in that descriptor are reordered, this
      // property returns whichever service now sits at position 3.
      get { return global::Absorber.Protocol.CommonReflection.Descriptor.Services[3]; }
    }

    /// <summary>Base class for server-side implementations of SimulationService</summary>
    [grpc::BindServiceMethod(typeof(SimulationService), "BindService")]
    public abstract class SimulationServiceBase
    {
      /// <summary>
      /// Every default handler throws an RpcException with StatusCode.Unimplemented and an empty
      /// detail string. A subclass therefore overrides only the calls it serves, and clients
      /// calling any other method receive Unimplemented. The throw happens before any Task exists,
      /// and the server turns that exception into the call's final status.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> PlayScenario(global::Absorber.Protocol.PlayScenarioRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// An override gets the request only after the marshaller has parsed it. Malformed bytes fail
      /// the call before this method runs.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> PauseScenario(global::Absorber.Protocol.PauseScenarioRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// The context argument carries the call's deadline, cancellation token and request headers.
      /// Long-running overrides can watch context.CancellationToken to stop once the client gives
      /// up or the deadline passes.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> StopScenario(global::Absorber.Protocol.StopScenarioRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// The return type is Task, so an override may be async. A fault in the returned task reaches
      /// the client as an error status, just as a synchronous throw does.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> RestartScenario(global::Absorber.Protocol.RestartScenarioRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// The same default applies here: until a subclass overrides SpawnObject, the server answers
      /// every SpawnObject call with Unimplemented.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> SpawnObject(global::Absorber.Protocol.SpawnObjectRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// The whole batch arrives in the single request object. Any per-object outcome has to fit
      /// into the one GenericResponse this method returns.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> SpawnMultiObjects(global::Absorber.Protocol.SpawnMultiObjectsRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Calls can arrive on different threads at once, so an override that touches shared
      /// simulation state must coordinate its own access.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> MoveObject(global::Absorber.Protocol.MoveObjectRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Like the others, this default throws, so a server that binds the base class without
      /// overriding DespawnObject rejects those calls.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> DespawnObject(global::Absorber.Protocol.DespawnObjectRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// IsAlive is not special-cased. If it is not overridden, liveness checks get Unimplemented
      /// rather than a normal response.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> IsAlive(global::Absorber.Protocol.IsAliveRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// To send a specific status other than Unimplemented, an override can throw an RpcException
      /// of its own. The client then sees that status and detail.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> ArtilleryStrike(global::Absorber.Protocol.ArtilleryStrikeRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }
    }

    /// <summary>Client for SimulationService</summary>
    public class SimulationServiceClient : grpc::ClientBase<SimulationServiceClient>
    {
      /// <summary>Creates a new client for SimulationService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public SimulationServiceClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for SimulationService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public SimulationServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected SimulationServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected SimulationServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// This convenience overload packs headers, deadline and cancellation token into a
      /// CallOptions and forwards to the CallOptions overload. A subclass or test double that
      /// overrides only that overload still sees calls made through this one. A null deadline means
      /// none, and a default token means the call is never cancelled from this side.
      /// </summary>
      public virtual global::Absorber.Protocol.GenericResponse PlayScenario(global::Absorber.Protocol.PlayScenarioRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return PlayScenario(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse PlayScenario(global::Absorber.Protocol.PlayScenarioRequest request, grpc::CallOptions options)
      {
        // Blocks the calling thread until the server replies, and throws RpcException for any
        // non-OK status. The null host argument lets the channel supply its own target host.
        return CallInvoker.BlockingUnaryCall(__Method_PlayScenario, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> PlayScenarioAsync(global::Absorber.Protocol.PlayScenarioRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // The async form packs the same three optional values as the blocking form, so both paths
        // behave the same apart from waiting.
        return PlayScenarioAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> PlayScenarioAsync(global::Absorber.Protocol.PlayScenarioRequest request, grpc::CallOptions options)
      {
        // Returns at once with an AsyncUnaryCall. Its ResponseAsync task yields the
        // GenericResponse or faults with RpcException. The call object is disposable, and
        // disposing it before completion cancels the call.
        return CallInvoker.AsyncUnaryCall(__Method_PlayScenario, null, options, request);
      }
      public virtual global::Absorber.Protocol.GenericResponse PauseScenario(global::Absorber.Protocol.PauseScenarioRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Example: with a deadline one second ahead and no reply in that time, the RpcException
        // thrown by the blocking form carries StatusCode.DeadlineExceeded.
        return PauseScenario(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse PauseScenario(global::Absorber.Protocol.PauseScenarioRequest request, grpc::CallOptions options)
      {
        // CallInvoker is whichever invoker the constructor received, either the channel's default
        // one or the custom one. Interceptors wrapped into a custom invoker therefore run on this
        // call too.
        return CallInvoker.BlockingUnaryCall(__Method_PauseScenario, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> PauseScenarioAsync(global::Absorber.Protocol.PauseScenarioRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return PauseScenarioAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> PauseScenarioAsync(global::Absorber.Protocol.PauseScenarioRequest request, grpc::CallOptions options)
      {
        // Awaiting the returned AsyncUnaryCall directly awaits its ResponseAsync, so "await
        // client.PauseScenarioAsync(req)" yields the GenericResponse.
        return CallInvoker.AsyncUnaryCall(__Method_PauseScenario, null, options, request);
      }
      public virtual global::Absorber.Protocol.GenericResponse StopScenario(global::Absorber.Protocol.StopScenarioRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // If the cancellation token passed here is cancelled while the call runs, the blocking
        // call ends with an RpcException carrying StatusCode.Cancelled.
        return StopScenario(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse StopScenario(global::Absorber.Protocol.StopScenarioRequest request, grpc::CallOptions options)
      {
        // Because the thread waits for the whole round trip, calling this from a UI or async
        // context ties that thread up. The Async variant avoids that.
        return CallInvoker.BlockingUnaryCall(__Method_StopScenario, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> StopScenarioAsync(global::Absorber.Protocol.StopScenarioRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return StopScenarioAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> StopScenarioAsync(global::Absorber.Protocol.StopScenarioRequest request, grpc::CallOptions options)
      {
        // Besides the response, the AsyncUnaryCall exposes ResponseHeadersAsync for the server's
        // headers, and GetStatus and GetTrailers once the call has finished.
        return CallInvoker.AsyncUnaryCall(__Method_StopScenario, null, options, request);
      }
      public virtual global::Absorber.Protocol.GenericResponse RestartScenario(global::Absorber.Protocol.RestartScenarioRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // The headers parameter may be null, which sends no custom metadata. A non-null Metadata
        // is sent as request headers that the server can read from its call context.
        return RestartScenario(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse RestartScenario(global::Absorber.Protocol.RestartScenarioRequest request, grpc::CallOptions options)
      {
        // The blocking restart waits for the server's reply. Anything the server does after
        // replying is not covered by this wait.
        return CallInvoker.BlockingUnaryCall(__Method_RestartScenario, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> RestartScenarioAsync(global::Absorber.Protocol.RestartScenarioRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return RestartScenarioAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> RestartScenarioAsync(global::Absorber.Protocol.RestartScenarioRequest request, grpc::CallOptions options)
      {
        // Each invocation is an independent call. Starting two RestartScenarioAsync calls sends
        // two requests, and nothing here orders or merges them.
        return CallInvoker.AsyncUnaryCall(__Method_RestartScenario, null, options, request);
      }
      public virtual global::Absorber.Protocol.GenericResponse SpawnObject(global::Absorber.Protocol.SpawnObjectRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Optional values flow into the CallOptions overload, which is the single point where
        // SpawnObject reaches the invoker.
        return SpawnObject(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse SpawnObject(global::Absorber.Protocol.SpawnObjectRequest request, grpc::CallOptions options)
      {
        // The request is serialized by the SpawnObjectRequest marshaller immediately before
        // sending. Changes made to the request object after this call returns are not sent.
        return CallInvoker.BlockingUnaryCall(__Method_SpawnObject, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> SpawnObjectAsync(global::Absorber.Protocol.SpawnObjectRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SpawnObjectAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> SpawnObjectAsync(global::Absorber.Protocol.SpawnObjectRequest request, grpc::CallOptions options)
      {
        // As with the other async calls, the returned object should be awaited or disposed so that
        // an unfinished call does not stay open.
        return CallInvoker.AsyncUnaryCall(__Method_SpawnObject, null, options, request);
      }
      public virtual global::Absorber.Protocol.GenericResponse SpawnMultiObjects(global::Absorber.Protocol.SpawnMultiObjectsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SpawnMultiObjects(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse SpawnMultiObjects(global::Absorber.Protocol.SpawnMultiObjectsRequest request, grpc::CallOptions options)
      {
        // The whole batch goes out as one message and comes back as one GenericResponse. A failing
        // status fails the entire batch call from the client's view.
        return CallInvoker.BlockingUnaryCall(__Method_SpawnMultiObjects, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> SpawnMultiObjectsAsync(global::Absorber.Protocol.SpawnMultiObjectsRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SpawnMultiObjectsAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> SpawnMultiObjectsAsync(global::Absorber.Protocol.SpawnMultiObjectsRequest request, grpc::CallOptions options)
      {
        // The async batch call returns before the request has completed, so the caller must keep
        // the request unchanged until the call is sent.
        return CallInvoker.AsyncUnaryCall(__Method_SpawnMultiObjects, null, options, request);
      }
      public virtual global::Absorber.Protocol.GenericResponse MoveObject(global::Absorber.Protocol.MoveObjectRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload only builds CallOptions and delegates, so it adds no behaviour of its own
        // beyond the defaults.
        return MoveObject(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse MoveObject(global::Absorber.Protocol.MoveObjectRequest request, grpc::CallOptions options)
      {
        // Uses the shared __Method_MoveObject descriptor, so the route and marshallers are exactly
        // those declared at the top of the class.
        return CallInvoker.BlockingUnaryCall(__Method_MoveObject, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> MoveObjectAsync(global::Absorber.Protocol.MoveObjectRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return MoveObjectAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> MoveObjectAsync(global::Absorber.Protocol.MoveObjectRequest request, grpc::CallOptions options)
      {
        // Faults from the returned task are RpcExceptions, and their StatusCode tells apart a
        // deadline, a cancellation and a server error.
        return CallInvoker.AsyncUnaryCall(__Method_MoveObject, null, options, request);
      }
      public virtual global::Absorber.Protocol.GenericResponse DespawnObject(global::Absorber.Protocol.DespawnObjectRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DespawnObject(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse DespawnObject(global::Absorber.Protocol.DespawnObjectRequest request, grpc::CallOptions options)
      {
        // DespawnObject goes through the same invoker path as SpawnObject. Call order between the
        // two is whatever order the caller issues and awaits them in.
        return CallInvoker.BlockingUnaryCall(__Method_DespawnObject, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> DespawnObjectAsync(global::Absorber.Protocol.DespawnObjectRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DespawnObjectAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> DespawnObjectAsync(global::Absorber.Protocol.DespawnObjectRequest request, grpc::CallOptions options)
      {
        // Example: awaiting DespawnObjectAsync against a server that never overrode DespawnObject
        // throws an RpcException with StatusCode.Unimplemented.
        return CallInvoker.AsyncUnaryCall(__Method_DespawnObject, null, options, request);
      }
      public virtual global::Absorber.Protocol.GenericResponse IsAlive(global::Absorber.Protocol.IsAliveRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return IsAlive(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse IsAlive(global::Absorber.Protocol.IsAliveRequest request, grpc::CallOptions options)
      {
        // A short deadline in options turns this blocking IsAlive into a bounded check that either
        // returns a GenericResponse or throws once the deadline passes.
        return CallInvoker.BlockingUnaryCall(__Method_IsAlive, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> IsAliveAsync(global::Absorber.Protocol.IsAliveRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return IsAliveAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> IsAliveAsync(global::Absorber.Protocol.IsAliveRequest request, grpc::CallOptions options)
      {
        // Async liveness check. When the server cannot be reached, ResponseAsync faults with an
        // RpcException, usually with StatusCode.Unavailable.
        return CallInvoker.AsyncUnaryCall(__Method_IsAlive, null, options, request);
      }
      public virtual global::Absorber.Protocol.GenericResponse ArtilleryStrike(global::Absorber.Protocol.ArtilleryStrikeRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This is the last convenience overload and follows the same packing as all the others.
        return ArtilleryStrike(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse ArtilleryStrike(global::Absorber.Protocol.ArtilleryStrikeRequest request, grpc::CallOptions options)
      {
        // Blocks until the server's GenericResponse arrives or the call fails with RpcException.
        return CallInvoker.BlockingUnaryCall(__Method_ArtilleryStrike, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> ArtilleryStrikeAsync(global::Absorber.Protocol.ArtilleryStrikeRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ArtilleryStrikeAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> ArtilleryStrikeAsync(global::Absorber.Protocol.ArtilleryStrikeRequest request, grpc::CallOptions options)
      {
        // Returns immediately, and the response or the error surfaces through the returned
        // AsyncUnaryCall.
        return CallInvoker.AsyncUnaryCall(__Method_ArtilleryStrike, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override SimulationServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when it derives a configured copy, for example through WithHost,
        // so the copy keeps the concrete SimulationServiceClient type. It goes through the
        // protected configuration constructor.
        return new SimulationServiceClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(SimulationServiceBase serviceImpl)
    {
      // Builds a definition for a Grpc.Core Server's Services collection, wiring each Method
      // descriptor to the matching virtual on serviceImpl. The method groups bind to the instance,
      // so subclass overrides are the ones invoked. serviceImpl must be non-null here, because
      // unlike the binder overload this one has no null check.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_PlayScenario, serviceImpl.PlayScenario)
          .AddMethod(__Method_PauseScenario, serviceImpl.PauseScenario)
          .AddMethod(__Method_StopScenario, serviceImpl.StopScenario)
          .AddMethod(__Method_RestartScenario, serviceImpl.RestartScenario)
          .AddMethod(__Method_SpawnObject, serviceImpl.SpawnObject)
          .AddMethod(__Method_SpawnMultiObjects, serviceImpl.SpawnMultiObjects)
          .AddMethod(__Method_MoveObject, serviceImpl.MoveObject)
          .AddMethod(__Method_DespawnObject, serviceImpl.DespawnObject)
          .AddMethod(__Method_IsAlive, serviceImpl.IsAlive)
          .AddMethod(__Method_ArtilleryStrike, serviceImpl.ArtilleryStrike).Build();
    }

    /// <summary>Register service method with the service binder with or without implementation. Useful when customizing the service binding logic.
    /// Note: this method is part of an experimental API that can change or be removed without any prior notice.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static void BindService(grpc::ServiceBinderBase serviceBinder, SimulationServiceBase serviceImpl)
    {
      // If serviceImpl is null, every AddMethod gets a null handler, so the binder receives all
      // ten method descriptions without implementations. With an instance, each handler is a
      // delegate to the matching virtual on it.
      serviceBinder.AddMethod(__Method_PlayScenario, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.PlayScenarioRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.PlayScenario));
      serviceBinder.AddMethod(__Method_PauseScenario, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.PauseScenarioRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.PauseScenario));
      serviceBinder.AddMethod(__Method_StopScenario, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.StopScenarioRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.StopScenario));
      serviceBinder.AddMethod(__Method_RestartScenario, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.RestartScenarioRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.RestartScenario));
      serviceBinder.AddMethod(__Method_SpawnObject, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.SpawnObjectRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.SpawnObject));
      serviceBinder.AddMethod(__Method_SpawnMultiObjects, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.SpawnMultiObjectsRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.SpawnMultiObjects));
      serviceBinder.AddMethod(__Method_MoveObject, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.MoveObjectRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.MoveObject));
      serviceBinder.AddMethod(__Method_DespawnObject, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.DespawnObjectRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.DespawnObject));
      serviceBinder.AddMethod(__Method_IsAlive, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.IsAliveRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.IsAlive));
      // Both BindService overloads register the same ten methods in the same order. A method added
      // to only one of them would be missing under the other hosting path, where gRPC answers it
      // with Unimplemented.
      serviceBinder.AddMethod(__Method_ArtilleryStrike, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.ArtilleryStrikeRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.ArtilleryStrike));
    }

  }
}
#endregion
