#pragma warning disable 0414, 1591, 8981
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Absorber.Protocol {
  /// <summary>
  /// Client and server plumbing for the identity service. It has a single unary call that sets a
  /// nickname and replies with the same GenericResponse type the drone service uses.
  /// </summary>
  public static class IdentityService
  {
    /// <summary>
    /// This name goes into the call path, so client and server must match on it exactly. It sits in
    /// the same proto package as the drone service but is a separate service, and it needs its own
    /// registration on the server.
    /// </summary>
    static readonly string __ServiceName = "osproto.common.IdentityService";

    /// <summary>
    /// The request bytes are parsed by SetNicknameRequest's static parser. Input that does not
    /// parse makes the call fail rather than arriving half filled.
    /// </summary>
    static readonly grpc::Marshaller<global::Absorber.Protocol.SetNicknameRequest> __Marshaller_osproto_common_SetNicknameRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.SetNicknameRequest.Parser.ParseFrom);
    /// <summary>
    /// This is a second marshaller instance for GenericResponse, separate from the drone service's.
    /// It works in the same way.
    /// </summary>
    static readonly grpc::Marshaller<global::Absorber.Protocol.GenericResponse> __Marshaller_osproto_common_GenericResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Absorber.Protocol.GenericResponse.Parser.ParseFrom);

    static readonly grpc::Method<global::Absorber.Protocol.SetNicknameRequest, global::Absorber.Protocol.GenericResponse> __Method_SetNickname = new grpc::Method<global::Absorber.Protocol.SetNicknameRequest, global::Absorber.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetNickname",
        __Marshaller_osproto_common_SetNicknameRequest,
        __Marshaller_osproto_common_GenericResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Index 1 means this is the second service declared in the proto file. It has to follow any
      // reordering of the services there.
      get { return global::Absorber.Protocol.CommonReflection.Descriptor.Services[1]; }
    }

    /// <summary>Base class for server-side implementations of IdentityService</summary>
    [grpc::BindServiceMethod(typeof(IdentityService), "BindService")]
    public abstract class IdentityServiceBase
    {
      /// <summary>
      /// If the handler is not overridden, callers receive Unimplemented with an empty detail
      /// message.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Absorber.Protocol.GenericResponse> SetNickname(global::Absorber.Protocol.SetNicknameRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for IdentityService</summary>
    public class IdentityServiceClient : grpc::ClientBase<IdentityServiceClient>
    {
      /// <summary>Creates a new client for IdentityService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public IdentityServiceClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for IdentityService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public IdentityServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected IdentityServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected IdentityServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// This overload packs the headers, deadline and token into CallOptions. With a null deadline
      /// the call has no time limit.
      /// </summary>
      public virtual global::Absorber.Protocol.GenericResponse SetNickname(global::Absorber.Protocol.SetNicknameRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetNickname(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Absorber.Protocol.GenericResponse SetNickname(global::Absorber.Protocol.SetNicknameRequest request, grpc::CallOptions options)
      {
        // The calling thread is blocked until the reply arrives, and an RpcException is thrown if
        // the call fails. In Unity, avoid calling this from the main thread.
        return CallInvoker.BlockingUnaryCall(__Method_SetNickname, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> SetNicknameAsync(global::Absorber.Protocol.SetNicknameRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetNicknameAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Absorber.Protocol.GenericResponse> SetNicknameAsync(global::Absorber.Protocol.SetNicknameRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_SetNickname, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override IdentityServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase uses this to create configured copies of the client that share the call
        // invoker.
        return new IdentityServiceClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(IdentityServiceBase serviceImpl)
    {
      // SetNickname is the only method registered. Clients calling any other method under this
      // service name get Unimplemented.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_SetNickname, serviceImpl.SetNickname).Build();
    }

    /// <summary>Register service method with a service binder with or without implementation. Useful when customizing the service binding logic.
    /// Note: this method is part of an experimental API that can change or be removed without any prior notice.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static void BindService(grpc::ServiceBinderBase serviceBinder, IdentityServiceBase serviceImpl)
    {
      // Passing a null implementation registers the method without a handler, so binders can still
      // enumerate it.
      serviceBinder.AddMethod(__Method_SetNickname, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Absorber.Protocol.SetNicknameRequest, global::Absorber.Protocol.GenericResponse>(serviceImpl.SetNickname));
    }

  }
}
#endregion
