/*
 * Provides the gRPC plumbing for a service with two unary calls, EngageActivation and
 * TrackActivation, each taking its own request message and both returning GenericResponse. Static
 * marshallers turn the protobuf messages into bytes and back, and two Method descriptors pair them
 * with the service and method names. The client sends every overload through its CallInvoker using
 * those descriptors. A server subclasses VelvonoServiceBase and registers it through either
 * BindService overload, which hands the same descriptors to the server. C# runs static
 * initializers in textual order, so the name and marshaller fields must stay above the Method
 * fields that read them, or those fields would capture null.
 */
#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Absorber.Protocol {
  public static class VelvonoService
  {
    /// <summary>
    /// The full name, together with the method names below, forms the wire path
    /// "/osproto.common.VelvonoService/EngageActivation". Client and server must agree on it exactly,
    /// so renaming either side breaks calls between versions.
    /// </summary>
    static readonly string __ServiceName = "osproto.common.VelvonoService";

    /// <summary>
    /// Each marshaller serializes with ToByteArray and deserializes with the message's generated
    /// Parser.ParseFrom, so a payload ParseFrom cannot read throws inside the marshaller rather
    /// than reaching a handler.
    /// </summary>
    static readonly grpc::Marshaller<global::Absorber.Protocol.EngageActivationRequest> __Marshaller_osproto_common_EngageActivationRequest = grpc::Marshallers.Create((global::Absorber.Protocol.EngageActivationRequest arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.EngageActivationRequest.Parser.ParseFrom);
    /// <summary>
    /// Both methods return GenericResponse, so this single marshaller serves the response side of
    /// both descriptors.
    /// </summary>
    static readonly grpc::Marshaller<global::Absorber.Protocol.GenericResponse> __Marshaller_osproto_common_GenericResponse = grpc::Marshallers.Create((global::Absorber.Protocol.GenericResponse arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.GenericResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Absorber.Protocol.TrackActivationRequest> __Marshaller_osproto_common_TrackActivationRequest = grpc::Marshallers.Create((global::Absorber.Protocol.TrackActivationRequest arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.TrackActivationRequest.Parser.ParseFrom);

    /// <summary>
    /// Unary means one request message and one response message per call; the method name here is
    /// joined to __ServiceName to form the path both client and server match on.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.EngageActivationRequest, global::Absorber.Protocol.GenericResponse> __Method_EngageActivation = new grpc::Method<global::Absorber.Protocol.EngageActivationRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "EngageActivation",
        __Marshaller_osproto_common_EngageActivationRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>
    /// Shares the GenericResponse marshaller with EngageActivation and differs only in name and
    /// request type.
    /// </summary>
    static readonly grpc::Method<global::Absorber.Protocol.TrackActivationRequest, global::Absorber.Protocol.GenericResponse> __Method_TrackActivation = new grpc::Method<global::Absorber.Protocol.TrackActivationRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "TrackActivation",
        __Marshaller_osproto_common_TrackActivationRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>Descriptor of this service.</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Index 2 selects the third service declared in the proto file that CommonReflection
      // describes, so adding or reordering services there shifts which service this returns.
      get { return global::Absorber.Protocol.CommonReflection.Descriptor.Services[2]; }
    }

    /// <summary>Base class for server-side implementations of VelvonoService</summary>
    [grpc::BindServiceMethod(typeof(VelvonoService), "BindService")]
    public abstract class VelvonoServiceBase
    {
      /// <summary>
      /// Subclasses override this to handle the call; the returned task's result is sent back as
      /// the response.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> EngageActivation(global::Absorber.Protocol.EngageActivationRequest request, grpc::ServerCallContext context)
      {
        // Without an override the method is still bound, and callers receive status Unimplemented
        // with an empty detail string.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> TrackActivation(global::Absorber.Protocol.TrackActivationRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for VelvonoService</summary>
    public class VelvonoServiceClient : grpc::ClientBase<VelvonoServiceClient>
    {
      /// <summary>Creates a new client for VelvonoService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public VelvonoServiceClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for VelvonoService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public VelvonoServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected VelvonoServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected VelvonoServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Convenience overload that packs headers, deadline and cancellation token into CallOptions;
      /// left at their defaults, the call carries no extra headers, no deadline and a token that
      /// never cancels.
      /// </summary>
      public virtual global::Absorber.Protocol.GenericResponse EngageActivation(global::Absorber.Protocol.EngageActivationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return EngageActivation(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse EngageActivation(global::Absorber.Protocol.EngageActivationRequest request, grpc::CallOptions options)
      {
        // Blocks the calling thread until the response arrives; a non-OK status is thrown as
        // RpcException. The null argument is the host, leaving the channel's own target in use.
        return CallInvoker.BlockingUnaryCall(__Method_EngageActivation, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> EngageActivationAsync(global::Absorber.Protocol.EngageActivationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return EngageActivationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> EngageActivationAsync(global::Absorber.Protocol.EngageActivationRequest request, grpc::CallOptions options)
      {
        // Returns at once; awaiting the call or its ResponseAsync yields the GenericResponse or
        // throws RpcException, and disposing the call cancels it if it is still running.
        return CallInvoker.AsyncUnaryCall(__Method_EngageActivation, null, options, request);
      }
      public virtual global::Absorber.Protocol.GenericResponse TrackActivation(global::Absorber.Protocol.TrackActivationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return TrackActivation(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Same blocking pattern as EngageActivation, but bound to the TrackActivation descriptor.
      /// </summary>
      public virtual global::Absorber.Protocol.GenericResponse TrackActivation(global::Absorber.Protocol.TrackActivationRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_TrackActivation, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> TrackActivationAsync(global::Absorber.Protocol.TrackActivationRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return TrackActivationAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> TrackActivationAsync(global::Absorber.Protocol.TrackActivationRequest request, grpc::CallOptions options)
      {
        // Same asynchronous pattern as EngageActivationAsync, but bound to the TrackActivation
        // descriptor.
        return CallInvoker.AsyncUnaryCall(__Method_TrackActivation, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override VelvonoServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when it needs a reconfigured copy of the client, so a derived
        // client should override it to return its own type.
        return new VelvonoServiceClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(VelvonoServiceBase serviceImpl)
    {
      // Builds a definition for a Grpc.Core server with both handlers bound as delegates to the
      // one serviceImpl instance, so any state that instance holds is shared across all concurrent
      // calls; a null serviceImpl fails here while the delegates are formed.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_EngageActivation, new grpc::UnaryServerMethod<global::Absorber.Protocol.EngageActivationRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.EngageActivation))
          .AddMethod(__Method_TrackActivation, new grpc::UnaryServerMethod<global::Absorber.Protocol.TrackActivationRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.TrackActivation)).Build();
    }

    /// <summary>Register service method with a service binder with or without implementation.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static void BindService(grpc::ServiceBinderBase serviceBinder, VelvonoServiceBase serviceImpl)
    {
      // The null check lets a binder record the method descriptors without any handler, while a
      // non-null instance gets the same delegates as the other overload.
      serviceBinder.AddMethod(__Method_EngageActivation, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.EngageActivationRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.EngageActivation));
      // Registration order matches the other BindService overload, keeping both paths consistent
      // for the two methods.
      serviceBinder.AddMethod(__Method_TrackActivation, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.TrackActivationRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.TrackActivation));
    }

  }
}
#endregion
