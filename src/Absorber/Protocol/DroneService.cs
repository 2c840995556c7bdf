/*
 * Exposes seven unary gRPC calls under the service name "osproto.common.DroneService": Takeoff,
 * Land, Hold, Rtl, GoToLocation, GimbalRotation and SetGimbalROI. Each call takes its own request
 * message and returns a GenericResponse. Static marshallers turn protobuf messages into bytes and
 * back. Static Method objects pair those marshallers with a service and method name, and the
 * client and server sides share these same objects, so the names and wire formats match. A client
 * calls a nested client class that forwards to a CallInvoker, while a server subclasses
 * DroneServiceBase and registers it through BindService.
 */
#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Absorber.Protocol {
  /// <summary>
  /// Holds only static state: the service name, the marshallers, the Method objects and the
  /// descriptor. Its nested types read these shared objects rather than keeping copies of their
  /// own.
  /// </summary>
  public static class DroneService
  {
    /// <summary>
    /// Each Method joins this name with a method name into the path that travels on the wire, for
    /// example "/osproto.common.DroneService/Takeoff". Client and server must use the same string,
    /// or calls fail with an Unimplemented status.
    /// </summary>
    static readonly string __ServiceName = "osproto.common.DroneService";

    /// <summary>
    /// A marshaller writes a message with ToByteArray and reads bytes back with the message type's
    /// Parser.ParseFrom. Bytes that are not a valid TakeoffRequest make ParseFrom throw instead of
    /// returning a partial message.
    /// </summary>
    static readonly grpc::Marshaller<global::Absorber.Protocol.TakeoffRequest> __Marshaller_osproto_common_TakeoffRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.TakeoffRequest.Parser.ParseFrom);
    /// <summary>
    /// All seven methods share this single response marshaller, so a change to GenericResponse
    /// affects the reply of every call in the service.
    /// </summary>
    static readonly grpc::Marshaller<global::Absorber.Protocol.GenericResponse> __Marshaller_osproto_common_GenericResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.GenericResponse.Parser.ParseFrom);
    /// <summary>
    /// Each request type has its own marshaller because ParseFrom must build the exact message
    /// class that the matching handler expects.
    /// </summary>
    static readonly grpc::Marshaller<global::Absorber.Protocol.LandRequest> __Marshaller_osproto_common_LandRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.LandRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Absorber.Protocol.HoldRequest> __Marshaller_osproto_common_HoldRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.HoldRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Absorber.Protocol.RtlRequest> __Marshaller_osproto_common_RtlRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.RtlRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Absorber.Protocol.GoToLocationRequest> __Marshaller_osproto_common_GoToLocationRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.GoToLocationRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Absorber.Protocol.GimbalRotationRequest> __Marshaller_osproto_common_GimbalRotationRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.GimbalRotationRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Absorber.Protocol.SetGimbalROIRequest> __Marshaller_osproto_common_SetGimbalROIRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.SetGimbalROIRequest.Parser.ParseFrom);

    /// <summary>
    /// Static field initializers run in textual order, so the marshallers must stay declared above
    /// the Method fields. A Method placed above the marshaller it uses would capture null.
    /// MethodType.Unary means exactly one request message and one response message per call.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.TakeoffRequest, global::Absorber.Protocol.GenericResponse> __Method_Takeoff = new grpc::Method<global::Absorber.Protocol.TakeoffRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Takeoff",
        __Marshaller_osproto_common_TakeoffRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// The string "Land" is the wire name and is compared with case, so it must match the server's
    /// registration exactly.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.LandRequest, global::Absorber.Protocol.GenericResponse> __Method_Land = new grpc::Method<global::Absorber.Protocol.LandRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Land",
        __Marshaller_osproto_common_LandRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// Hold follows the same shape: its own request marshaller and the shared GenericResponse
    /// marshaller.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.HoldRequest, global::Absorber.Protocol.GenericResponse> __Method_Hold = new grpc::Method<global::Absorber.Protocol.HoldRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Hold",
        __Marshaller_osproto_common_HoldRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// The wire name is the literal "Rtl", used exactly as written.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.RtlRequest, global::Absorber.Protocol.GenericResponse> __Method_Rtl = new grpc::Method<global::Absorber.Protocol.RtlRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "Rtl",
        __Marshaller_osproto_common_RtlRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// GoToLocation gives the path "/osproto.common.DroneService/GoToLocation".
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.GoToLocationRequest, global::Absorber.Protocol.GenericResponse> __Method_GoToLocation = new grpc::Method<global::Absorber.Protocol.GoToLocationRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GoToLocation",
        __Marshaller_osproto_common_GoToLocationRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// The GimbalRotation request is read by its own marshaller, while the response again uses the
    /// shared one.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.GimbalRotationRequest, global::Absorber.Protocol.GenericResponse> __Method_GimbalRotation = new grpc::Method<global::Absorber.Protocol.GimbalRotationRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GimbalRotation",
        __Marshaller_osproto_common_GimbalRotationRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// "SetGimbalROI" keeps its capital letters on the wire; any change in case breaks the match
    /// with peers.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.SetGimbalROIRequest, global::Absorber.Protocol.GenericResponse> __Method_SetGimbalROI = new grpc::Method<global::Absorber.Protocol.SetGimbalROIRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetGimbalROI",
        __Marshaller_osproto_common_SetGimbalROIRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Takes the first service listed in the shared CommonReflection file descriptor, while
      // IdentityService takes index 1. Reordering the services in that descriptor would hand each
      // class the other's metadata.
      get { return global::Absorber.Protocol.CommonReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of DroneService</summary>
    [grpc::BindServiceMethod(typeof(DroneService), "BindService")]
    public abstract class DroneServiceBase
    {
      /// <summary>
      /// Each handler here throws RpcException with StatusCode.Unimplemented and an empty detail
      /// unless a subclass overrides it. The client then receives that status instead of a
      /// response.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> Takeoff(global::Absorber.Protocol.TakeoffRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Land also answers Unimplemented until it is overridden, so a server can override a subset
      /// of the calls and still register the whole service.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> Land(global::Absorber.Protocol.LandRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Overrides receive the parsed HoldRequest along with a ServerCallContext, which gives
      /// access to call metadata such as the deadline and cancellation.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> Hold(global::Absorber.Protocol.HoldRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Rtl has the same default: the call is rejected with Unimplemented, not silently accepted.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> Rtl(global::Absorber.Protocol.RtlRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// An override returns a Task, so a handler can await work before it produces its
      /// GenericResponse.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> GoToLocation(global::Absorber.Protocol.GoToLocationRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// GimbalRotation is not overridden by default; a client calling it gets an RpcException
      /// carrying StatusCode.Unimplemented.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> GimbalRotation(global::Absorber.Protocol.GimbalRotationRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// SetGimbalROI is the last of the seven handlers, and BindService registers all seven, so
      /// removing a method here also means changing both BindService overloads.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> SetGimbalROI(global::Absorber.Protocol.SetGimbalROIRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for DroneService</summary>
    public class DroneServiceClient : grpc::ClientBase<DroneServiceClient>
    {
      /// <summary>Creates a new client for DroneService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public DroneServiceClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for DroneService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public DroneServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected DroneServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected DroneServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Folds the optional headers, deadline and cancellation token into a CallOptions and
      /// forwards to the next overload. A null deadline sets no time limit, and the default token
      /// never cancels.
      /// </summary>
      public virtual global::Absorber.Protocol.GenericResponse Takeoff(global::Absorber.Protocol.TakeoffRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Takeoff(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse Takeoff(global::Absorber.Protocol.TakeoffRequest request, grpc::CallOptions options)
      {
        // Blocks the calling thread until the response arrives or the call fails, and failures
        // surface as RpcException. Passing null as the host leaves the host choice to the
        // CallInvoker.
        return CallInvoker.BlockingUnaryCall(__Method_Takeoff, null, options, request);
      }
      /// <summary>
      /// Returns without blocking; the same three optional settings become a CallOptions before the
      /// call starts.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> TakeoffAsync(global::Absorber.Protocol.TakeoffRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return TakeoffAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> TakeoffAsync(global::Absorber.Protocol.TakeoffRequest request, grpc::CallOptions options)
      {
        // AsyncUnaryCall starts the call and returns at once. Its ResponseAsync task completes
        // with the reply or faults with RpcException, and disposing the call object cancels a call
        // still in flight.
        return CallInvoker.AsyncUnaryCall(__Method_Takeoff, null, options, request);
      }
      /// <summary>
      /// Same pattern as Takeoff: loose optional arguments are packed into CallOptions.
      /// </summary>
      public virtual global::Absorber.Protocol.GenericResponse Land(global::Absorber.Protocol.LandRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Land(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse Land(global::Absorber.Protocol.LandRequest request, grpc::CallOptions options)
      {
        // Synchronous Land uses the shared __Method_Land, so it reaches exactly the handler that
        // BindService registered under that name.
        return CallInvoker.BlockingUnaryCall(__Method_Land, null, options, request);
      }
      /// <summary>
      /// LandAsync is the non-blocking form of Land; it packs its options the same way.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> LandAsync(global::Absorber.Protocol.LandRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return LandAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> LandAsync(global::Absorber.Protocol.LandRequest request, grpc::CallOptions options)
      {
        // Returns a call object that is awaitable for the GenericResponse.
        return CallInvoker.AsyncUnaryCall(__Method_Land, null, options, request);
      }
      /// <summary>
      /// Hold accepts per-call headers, which travel as gRPC metadata together with the
      /// HoldRequest.
      /// </summary>
      public virtual global::Absorber.Protocol.GenericResponse Hold(global::Absorber.Protocol.HoldRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Hold(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse Hold(global::Absorber.Protocol.HoldRequest request, grpc::CallOptions options)
      {
        // Blocks until the server answers Hold or the deadline passes; a passed deadline ends the
        // call with a DeadlineExceeded status.
        return CallInvoker.BlockingUnaryCall(__Method_Hold, null, options, request);
      }
      /// <summary>
      /// Async Hold: cancelling the supplied token aborts the call and surfaces as an RpcException
      /// with a Cancelled status.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> HoldAsync(global::Absorber.Protocol.HoldRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return HoldAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> HoldAsync(global::Absorber.Protocol.HoldRequest request, grpc::CallOptions options)
      {
        // Uses the same Method object as the blocking form, so both overloads reach the identical
        // server path.
        return CallInvoker.AsyncUnaryCall(__Method_Hold, null, options, request);
      }
      /// <summary>
      /// Rtl follows the same four-overload layout as the other calls: two blocking and two async,
      /// with and without CallOptions.
      /// </summary>
      public virtual global::Absorber.Protocol.GenericResponse Rtl(global::Absorber.Protocol.RtlRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return Rtl(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse Rtl(global::Absorber.Protocol.RtlRequest request, grpc::CallOptions options)
      {
        // A blocking Rtl call; it throws RpcException if the server returns any non-OK status.
        return CallInvoker.BlockingUnaryCall(__Method_Rtl, null, options, request);
      }
      /// <summary>
      /// Packs options, then defers to the CallOptions overload below.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> RtlAsync(global::Absorber.Protocol.RtlRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return RtlAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> RtlAsync(global::Absorber.Protocol.RtlRequest request, grpc::CallOptions options)
      {
        // Starts Rtl asynchronously against __Method_Rtl.
        return CallInvoker.AsyncUnaryCall(__Method_Rtl, null, options, request);
      }
      /// <summary>
      /// GoToLocation with loose optional arguments that are packed into CallOptions.
      /// </summary>
      public virtual global::Absorber.Protocol.GenericResponse GoToLocation(global::Absorber.Protocol.GoToLocationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GoToLocation(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse GoToLocation(global::Absorber.Protocol.GoToLocationRequest request, grpc::CallOptions options)
      {
        // Blocks the caller for the whole round trip of GoToLocation.
        return CallInvoker.BlockingUnaryCall(__Method_GoToLocation, null, options, request);
      }
      /// <summary>
      /// Non-blocking GoToLocation; the returned call also exposes response headers and status once
      /// they arrive.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> GoToLocationAsync(global::Absorber.Protocol.GoToLocationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GoToLocationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> GoToLocationAsync(global::Absorber.Protocol.GoToLocationRequest request, grpc::CallOptions options)
      {
        // Delegates to CallInvoker, which can be a channel-backed invoker or a test double
        // supplied through the constructor.
        return CallInvoker.AsyncUnaryCall(__Method_GoToLocation, null, options, request);
      }
      /// <summary>
      /// GimbalRotation convenience overload.
      /// </summary>
      public virtual global::Absorber.Protocol.GenericResponse GimbalRotation(global::Absorber.Protocol.GimbalRotationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GimbalRotation(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse GimbalRotation(global::Absorber.Protocol.GimbalRotationRequest request, grpc::CallOptions options)
      {
        // Synchronous GimbalRotation through the shared Method and marshallers.
        return CallInvoker.BlockingUnaryCall(__Method_GimbalRotation, null, options, request);
      }
      /// <summary>
      /// Async GimbalRotation; CallOptions are built from the optional arguments.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> GimbalRotationAsync(global::Absorber.Protocol.GimbalRotationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GimbalRotationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> GimbalRotationAsync(global::Absorber.Protocol.GimbalRotationRequest request, grpc::CallOptions options)
      {
        // Starts the call and returns its handle without waiting.
        return CallInvoker.AsyncUnaryCall(__Method_GimbalRotation, null, options, request);
      }
      /// <summary>
      /// SetGimbalROI convenience overload, built the same way as the others.
      /// </summary>
      public virtual global::Absorber.Protocol.GenericResponse SetGimbalROI(global::Absorber.Protocol.SetGimbalROIRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetGimbalROI(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse SetGimbalROI(global::Absorber.Protocol.SetGimbalROIRequest request, grpc::CallOptions options)
      {
        // Blocking SetGimbalROI; the response is parsed with the GenericResponse parser.
        return CallInvoker.BlockingUnaryCall(__Method_SetGimbalROI, null, options, request);
      }
      /// <summary>
      /// Async SetGimbalROI with optional headers, deadline and token.
      /// </summary>
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> SetGimbalROIAsync(global::Absorber.Protocol.SetGimbalROIRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetGimbalROIAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> SetGimbalROIAsync(global::Absorber.Protocol.SetGimbalROIRequest request, grpc::CallOptions options)
      {
        // Final forwarding step for SetGimbalROI; every client method in this class ends in a
        // single CallInvoker call like this one.
        return CallInvoker.AsyncUnaryCall(__Method_SetGimbalROI, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override DroneServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when it derives a copy with changed configuration, such as through
        // WithHost. The copy is another DroneServiceClient built from that configuration.
        return new DroneServiceClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(DroneServiceBase serviceImpl)
    {
      // Builds a definition that maps each Method object to the matching virtual handler on
      // serviceImpl, so overrides are picked up and the rest answer Unimplemented. This overload
      // has no null check on serviceImpl, so it needs a real implementation.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_Takeoff, serviceImpl.Takeoff)
          .AddMethod(__Method_Land, serviceImpl.Land)
          .AddMethod(__Method_Hold, serviceImpl.Hold)
          .AddMethod(__Method_Rtl, serviceImpl.Rtl)
          .AddMethod(__Method_GoToLocation, serviceImpl.GoToLocation)
          .AddMethod(__Method_GimbalRotation, serviceImpl.GimbalRotation)
          .AddMethod(__Method_SetGimbalROI, serviceImpl.SetGimbalROI).Build();
    }

    /// <summary>Register service method with a service binder with or without implementation. Useful when customizing the service binding logic.
    /// Note: this method is part of an experimental API that can change or be removed without any prior notice.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static void BindService(grpc::ServiceBinderBase serviceBinder, DroneServiceBase serviceImpl)
    {
      // A null serviceImpl passes a null handler, so a binder can record each method's name and
      // marshallers without any implementation behind them. With an instance, each handler is
      // wrapped in a UnaryServerMethod delegate.
      serviceBinder.AddMethod(__Method_Takeoff, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.TakeoffRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.Takeoff));
      // Land is bound the same way, keeping the null-implementation case.
      serviceBinder.AddMethod(__Method_Land, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.LandRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.Land));
      // Hold registration; the delegate type fixes the request and response types that the binder
      // sees.
      serviceBinder.AddMethod(__Method_Hold, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.HoldRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.Hold));
      // Rtl registration against __Method_Rtl.
      serviceBinder.AddMethod(__Method_Rtl, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.RtlRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.Rtl));
      // GoToLocation registration.
      serviceBinder.AddMethod(__Method_GoToLocation, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.GoToLocationRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.GoToLocation));
      // GimbalRotation registration.
      serviceBinder.AddMethod(__Method_GimbalRotation, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.GimbalRotationRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.GimbalRotation));
      // SetGimbalROI registration; together with the six lines above, this binds the same seven
      // methods as the builder overload.
      serviceBinder.AddMethod(__Method_SetGimbalROI, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.SetGimbalROIRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.SetGimbalROI));
    }

  }
}
#endregion
