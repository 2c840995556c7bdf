#pragma warning disable 1591, 0612, 3021
#region Designer generated code

using grpc = global::Grpc.Core;
using pb = global::Google.Protobuf;
using pbc = global::Google.Protobuf.Collections;
using pbr = global::Google.Protobuf.Reflection;
using scg = global::System.Collections.Generic;
namespace Launcher.Protocol {
/// <summary>
/// Holds the four UserService RPCs. Every field is static and readonly, so a single set of
/// marshallers and method descriptions is shared by every client and every server binding in the
/// process.
/// </summary>
public static class UserService {
    /// <summary>
    /// Fully qualified service name sent on the wire. Joined with a method name it forms the call
    /// path, so StartRecord travels as /absproto.common.UserService/StartRecord. A server that
    /// registers a different string answers such calls with status Unimplemented.
    /// </summary>
    static readonly string __ServiceName = "absproto.common.UserService";
    /// <summary>
    /// Serializes with ToByteArray and parses with the message's static Parser, so a request is a
    /// plain Protobuf byte array and a malformed payload fails inside ParseFrom before any handler
    /// runs. These marshaller fields sit above the Method fields because static initializers run in
    /// text order. A Method built first would capture a null marshaller.
    /// </summary>
    static readonly grpc::Marshaller<global::Launcher.Protocol.StartUserRecordRequest> __Marshaller_absproto_common_StartUserRecordRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.StartUserRecordRequest.Parser.ParseFrom);
    /// <summary>
    /// Response marshaller shared by all four UserService methods, since each one replies with
    /// GenericResponse.
    /// </summary>
    static readonly grpc::Marshaller<global::Launcher.Protocol.GenericResponse> __Marshaller_absproto_common_GenericResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.GenericResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.StopUserRecordRequest> __Marshaller_absproto_common_StopUserRecordRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.StopUserRecordRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.ChangeUserNameRequest> __Marshaller_absproto_common_ChangeUserNameRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.ChangeUserNameRequest.Parser.ParseFrom);
    /// <summary>
    /// UserStatus is itself the request message for UpdateUserStatus, with no wrapper type around
    /// it.
    /// </summary>
    static readonly grpc::Marshaller<global::Launcher.Protocol.UserStatus> __Marshaller_absproto_common_UserStatus = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.UserStatus.Parser.ParseFrom);

    /// <summary>
    /// Unary means exactly one request and one response per call. The marshallers go in
    /// request-then-response order, matching the generic arguments.
    /// </summary>
    static readonly grpc::Method<global::Launcher.Protocol.StartUserRecordRequest, global::Launcher.Protocol.GenericResponse> __Method_StartRecord = new grpc::Method<global::Launcher.Protocol.StartUserRecordRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "StartRecord",
        __Marshaller_absproto_common_StartUserRecordRequest,
        __Marshaller_absproto_common_GenericResponse);

    /// <summary>
    /// Same shape as StartRecord; only the request type and the method name differ.
    /// </summary>
    static readonly grpc::Method<global::Launcher.Protocol.StopUserRecordRequest, global::Launcher.Protocol.GenericResponse> __Method_StopRecord = new grpc::Method<global::Launcher.Protocol.StopUserRecordRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "StopRecord",
        __Marshaller_absproto_common_StopUserRecordRequest,
        __Marshaller_absproto_common_GenericResponse);

    static readonly grpc::Method<global::Launcher.Protocol.ChangeUserNameRequest, global::Launcher.Protocol.GenericResponse> __Method_ChangeUserName = new grpc::Method<global::Launcher.Protocol.ChangeUserNameRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ChangeUserName",
        __Marshaller_absproto_common_ChangeUserNameRequest,
        __Marshaller_absproto_common_GenericResponse);

    static readonly grpc::Method<global::Launcher.Protocol.UserStatus, global::Launcher.Protocol.GenericResponse> __Method_UpdateUserStatus = new grpc::Method<global::Launcher.Protocol.UserStatus, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "UpdateUserStatus",
        __Marshaller_absproto_common_UserStatus,
        __Marshaller_absproto_common_GenericResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor {
      // Looks the service up by position in the file descriptor exposed by CommonReflection. Index
      // 1 has to match this service's place in that list, or reflection reports a different
      // service.
      get { return global::Launcher.Protocol.CommonReflection.Descriptor.Services[1]; }
    }
  
    /// <summary>Base class for server-side implementations of UserService</summary>
    [grpc::BindServiceMethod(typeof(UserService), "BindService")]
    public abstract class UserServiceBase {
      /// <summary>
      /// Each handler in this base throws at once, so any RPC a derived class leaves alone reaches
      /// the caller as status Unimplemented with an empty detail. An override returns a Task that
      /// completes with the response.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> StartRecord(global::Launcher.Protocol.StartUserRecordRequest request, grpc::ServerCallContext context) {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> StopRecord(global::Launcher.Protocol.StopUserRecordRequest request, grpc::ServerCallContext context) {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> ChangeUserName(global::Launcher.Protocol.ChangeUserNameRequest request, grpc::ServerCallContext context) {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> UpdateUserStatus(global::Launcher.Protocol.UserStatus request, grpc::ServerCallContext context) {
        // An override that throws RpcException likewise ends the call with the status that
        // exception carries.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }
    }

    /// <summary>Client for UserService</summary>
    public class UserServiceClient : grpc::ClientBase<UserServiceClient> {
      /// <summary>Creates a new client for UserService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public UserServiceClient(grpc::ChannelBase channel) : base(channel) {
      }
      /// <summary>Creates a new client for UserService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public UserServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker) {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected UserServiceClient() : base() {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected UserServiceClient(ClientBaseConfiguration configuration) : base(configuration) {
      }

      /// <summary>
      /// Packs headers, an absolute deadline and a cancellation token into CallOptions and forwards
      /// to the overload below, so both paths send the same call. With all defaults the call has no
      /// extra headers, no deadline and no cancellation from this side.
      /// </summary>
      public virtual global::Launcher.Protocol.GenericResponse StartRecord(global::Launcher.Protocol.StartUserRecordRequest request, grpc::Metadata headers = null, global::System.Nullable<global::System.DateTime> deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken)) {
        return StartRecord(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Launcher.Protocol.GenericResponse StartRecord(global::Launcher.Protocol.StartUserRecordRequest request, grpc::CallOptions options) {
        // Blocks the calling thread until the reply arrives, and a non-OK status comes back as an
        // RpcException. The null host lets the channel use its own target.
        return CallInvoker.BlockingUnaryCall(__Method_StartRecord, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> StartRecordAsync(global::Launcher.Protocol.StartUserRecordRequest request, grpc::Metadata headers = null, global::System.Nullable<global::System.DateTime> deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken)) {
        return StartRecordAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> StartRecordAsync(global::Launcher.Protocol.StartUserRecordRequest request, grpc::CallOptions options) {
        // Returns at once. Awaiting the AsyncUnaryCall yields the GenericResponse or throws
        // RpcException, and disposing it before completion cancels the call.
        return CallInvoker.AsyncUnaryCall(__Method_StartRecord, null, options, request);
      }
      /// <summary>
      /// StopRecord, ChangeUserName and UpdateUserStatus repeat the StartRecord pattern: two
      /// blocking and two asynchronous forms, each pair forwarding to its CallOptions version.
      /// </summary>
      public virtual global::Launcher.Protocol.GenericResponse StopRecord(global::Launcher.Protocol.StopUserRecordRequest request, grpc::Metadata headers = null, global::System.Nullable<global::System.DateTime> deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken)) {
        return StopRecord(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Launcher.Protocol.GenericResponse StopRecord(global::Launcher.Protocol.StopUserRecordRequest request, grpc::CallOptions options) {
        // Uses __Method_StopRecord. The generic types only guard against mismatched message types,
        // so pairing a client method with the wrong descriptor of the same types would still
        // compile and send to the wrong path.
        return CallInvoker.BlockingUnaryCall(__Method_StopRecord, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> StopRecordAsync(global::Launcher.Protocol.StopUserRecordRequest request, grpc::Metadata headers = null, global::System.Nullable<global::System.DateTime> deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken)) {
        return StopRecordAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> StopRecordAsync(global::Launcher.Protocol.StopUserRecordRequest request, grpc::CallOptions options) {
        return CallInvoker.AsyncUnaryCall(__Method_StopRecord, null, options, request);
      }
      public virtual global::Launcher.Protocol.GenericResponse ChangeUserName(global::Launcher.Protocol.ChangeUserNameRequest request, grpc::Metadata headers = null, global::System.Nullable<global::System.DateTime> deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken)) {
        return ChangeUserName(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Launcher.Protocol.GenericResponse ChangeUserName(global::Launcher.Protocol.ChangeUserNameRequest request, grpc::CallOptions options) {
        // Renaming goes out as a single blocking request, and the result is judged only from the
        // returned GenericResponse.
        return CallInvoker.BlockingUnaryCall(__Method_ChangeUserName, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> ChangeUserNameAsync(global::Launcher.Protocol.ChangeUserNameRequest request, grpc::Metadata headers = null, global::System.Nullable<global::System.DateTime> deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken)) {
        return ChangeUserNameAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> ChangeUserNameAsync(global::Launcher.Protocol.ChangeUserNameRequest request, grpc::CallOptions options) {
        // Asynchronous rename on the same descriptor; headers and the deadline come from options.
        return CallInvoker.AsyncUnaryCall(__Method_ChangeUserName, null, options, request);
      }
      public virtual global::Launcher.Protocol.GenericResponse UpdateUserStatus(global::Launcher.Protocol.UserStatus request, grpc::Metadata headers = null, global::System.Nullable<global::System.DateTime> deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken)) {
        return UpdateUserStatus(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Launcher.Protocol.GenericResponse UpdateUserStatus(global::Launcher.Protocol.UserStatus request, grpc::CallOptions options) {
        // Sends the UserStatus message as it is and waits for the GenericResponse.
        return CallInvoker.BlockingUnaryCall(__Method_UpdateUserStatus, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> UpdateUserStatusAsync(global::Launcher.Protocol.UserStatus request, grpc::Metadata headers = null, global::System.Nullable<global::System.DateTime> deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken)) {
        return UpdateUserStatusAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> UpdateUserStatusAsync(global::Launcher.Protocol.UserStatus request, grpc::CallOptions options) {
        // Asynchronous status update; nothing is sent until CallInvoker starts the call here.
        return CallInvoker.AsyncUnaryCall(__Method_UpdateUserStatus, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override UserServiceClient NewInstance(ClientBaseConfiguration configuration) {
        // ClientBase calls this when it needs a new client with altered configuration, so each
        // client type returns an instance of its own type.
        return new UserServiceClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server.</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(UserServiceBase serviceImpl) {
      // Builds a definition for a server by binding each Method to the matching handler on
      // serviceImpl. The implementation must not be null here, because each handler is taken as a
      // delegate on that object. Methods without an override are still registered and answer
      // Unimplemented.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_StartRecord, serviceImpl.StartRecord)
          .AddMethod(__Method_StopRecord, serviceImpl.StopRecord)
          .AddMethod(__Method_ChangeUserName, serviceImpl.ChangeUserName)
          .AddMethod(__Method_UpdateUserStatus, serviceImpl.UpdateUserStatus).Build();
    }

    /// <summary>Registers the service methods with the given service binder.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static void BindService(grpc::ServiceBinderBase serviceBinder, UserServiceBase serviceImpl) {
      // With a null implementation, each method is still added with its description but with a
      // null handler, so a binder can collect the method list without an instance. Otherwise the
      // handler is a delegate to the override on serviceImpl.
      serviceBinder.AddMethod(__Method_StartRecord, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.StartUserRecordRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.StartRecord));
      serviceBinder.AddMethod(__Method_StopRecord, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.StopUserRecordRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.StopRecord));
      serviceBinder.AddMethod(__Method_ChangeUserName, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.ChangeUserNameRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.ChangeUserName));
      serviceBinder.AddMethod(__Method_UpdateUserStatus, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.UserStatus, global::Launcher.Protocol.GenericResponse>(serviceImpl.UpdateUserStatus));
    }

  }
  /// <summary>
  /// Same layout as UserService for two platform control RPCs, restart and shutdown, each sent as a
  /// single request answered by a GenericResponse.
  /// </summary>
  public static class PlatformService {
    static readonly string __ServiceName = "absproto.common.PlatformService";
    static readonly grpc::Marshaller<global::Launcher.Protocol.RestartPlatformRequest> __Marshaller_absproto_common_RestartPlatformRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.RestartPlatformRequest.Parser.ParseFrom);
    /// <summary>
    /// Kept apart from the UserService field of the same name because each static class owns its
    /// marshallers. Both produce and parse identical bytes.
    /// </summary>
    static readonly grpc::Marshaller<global::Launcher.Protocol.GenericResponse> __Marshaller_absproto_common_GenericResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.GenericResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.ShutdownPlatformRequest> __Marshaller_absproto_common_ShutdownPlatformRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.ShutdownPlatformRequest.Parser.ParseFrom);

    /// <summary>
    /// Travels on the wire as /absproto.common.PlatformService/RestartPlatform.
    /// </summary>
    static readonly grpc::Method<global::Launcher.Protocol.RestartPlatformRequest, global::Launcher.Protocol.GenericResponse> __Method_RestartPlatform = new grpc::Method<global::Launcher.Protocol.RestartPlatformRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "RestartPlatform",
        __Marshaller_absproto_common_RestartPlatformRequest,
        __Marshaller_absproto_common_GenericResponse);

    /// <summary>
    /// Shutdown uses its own request type but shares the GenericResponse marshaller with restart.
    /// </summary>
    static readonly grpc::Method<global::Launcher.Protocol.ShutdownPlatformRequest, global::Launcher.Protocol.GenericResponse> __Method_ShutdownPlatform = new grpc::Method<global::Launcher.Protocol.ShutdownPlatformRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ShutdownPlatform",
        __Marshaller_absproto_common_ShutdownPlatformRequest,
        __Marshaller_absproto_common_GenericResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor {
      // Index 2 in the same descriptor's service list, which must stay in step with the order of
      // declaration there.
      get { return global::Launcher.Protocol.CommonReflection.Descriptor.Services[2]; }
    }
  
    /// <summary>Base class for server-side implementations of PlatformService</summary>
    [grpc::BindServiceMethod(typeof(PlatformService), "BindService")]
    public abstract class PlatformServiceBase {
      /// <summary>
      /// Without an override, a restart request is rejected as Unimplemented rather than silently
      /// accepted.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> RestartPlatform(global::Launcher.Protocol.RestartPlatformRequest request, grpc::ServerCallContext context) {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }
      /// <summary>
      /// Shutdown follows the same rule: nothing happens on the server unless a derived class
      /// overrides this.
      /// </summary>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> ShutdownPlatform(global::Launcher.Protocol.ShutdownPlatformRequest request, grpc::ServerCallContext context) {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }
    }

    /// <summary>Client for PlatformService</summary>
    public class PlatformServiceClient : grpc::ClientBase<PlatformServiceClient> {
      /// <summary>Creates a new client for PlatformService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public PlatformServiceClient(grpc::ChannelBase channel) : base(channel) {
      }
      /// <summary>Creates a new client for PlatformService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public PlatformServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker) {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected PlatformServiceClient() : base() {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected PlatformServiceClient(ClientBaseConfiguration configuration) : base(configuration) {
      }

      /// <summary>
      /// Only assembles CallOptions. A deadline that has already passed makes the call fail with
      /// DeadlineExceeded instead of completing normally.
      /// </summary>
      public virtual global::Launcher.Protocol.GenericResponse RestartPlatform(global::Launcher.Protocol.RestartPlatformRequest request, grpc::Metadata headers = null, global::System.Nullable<global::System.DateTime> deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken)) {
        return RestartPlatform(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Launcher.Protocol.GenericResponse RestartPlatform(global::Launcher.Protocol.RestartPlatformRequest request, grpc::CallOptions options) {
        // Blocks until the server answers. If the channel cannot reach the server, this throws an
        // RpcException such as Unavailable.
        return CallInvoker.BlockingUnaryCall(__Method_RestartPlatform, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> RestartPlatformAsync(global::Launcher.Protocol.RestartPlatformRequest request, grpc::Metadata headers = null, global::System.Nullable<global::System.DateTime> deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken)) {
        return RestartPlatformAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> RestartPlatformAsync(global::Launcher.Protocol.RestartPlatformRequest request, grpc::CallOptions options) {
        // Asynchronous restart; the returned call object also exposes response headers, status and
        // trailers once they arrive.
        return CallInvoker.AsyncUnaryCall(__Method_RestartPlatform, null, options, request);
      }
      public virtual global::Launcher.Protocol.GenericResponse ShutdownPlatform(global::Launcher.Protocol.ShutdownPlatformRequest request, grpc::Metadata headers = null, global::System.Nullable<global::System.DateTime> deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken)) {
        return ShutdownPlatform(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual global::Launcher.Protocol.GenericResponse ShutdownPlatform(global::Launcher.Protocol.ShutdownPlatformRequest request, grpc::CallOptions options) {
        // Blocking shutdown; the caller sees only the GenericResponse or an RpcException.
        return CallInvoker.BlockingUnaryCall(__Method_ShutdownPlatform, null, options, request);
      }
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> ShutdownPlatformAsync(global::Launcher.Protocol.ShutdownPlatformRequest request, grpc::Metadata headers = null, global::System.Nullable<global::System.DateTime> deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken)) {
        return ShutdownPlatformAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> ShutdownPlatformAsync(global::Launcher.Protocol.ShutdownPlatformRequest request, grpc::CallOptions options) {
        // Asynchronous shutdown on the same descriptor as the blocking form, so both reach the
        // same server handler.
        return CallInvoker.AsyncUnaryCall(__Method_ShutdownPlatform, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override PlatformServiceClient NewInstance(ClientBaseConfiguration configuration) {
        // Lets ClientBase create a reconfigured copy that is still a PlatformServiceClient.
        return new PlatformServiceClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server.</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(PlatformServiceBase serviceImpl) {
      // Registers both platform handlers on the supplied implementation, which must not be null
      // for the same reason as in UserService.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_RestartPlatform, serviceImpl.RestartPlatform)
          .AddMethod(__Method_ShutdownPlatform, serviceImpl.ShutdownPlatform).Build();
    }

    /// <summary>Registers the service methods with the given service binder.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static void BindService(grpc::ServiceBinderBase serviceBinder, PlatformServiceBase serviceImpl) {
      // A null implementation registers restart with no handler, so only the method description is
      // passed to the binder.
      serviceBinder.AddMethod(__Method_RestartPlatform, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.RestartPlatformRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.RestartPlatform));
      // Shutdown is bound the same way, so both platform methods are always offered to the binder
      // together.
      serviceBinder.AddMethod(__Method_ShutdownPlatform, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.ShutdownPlatformRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.ShutdownPlatform));
    }

  }
}


#endregion Designer generated code
