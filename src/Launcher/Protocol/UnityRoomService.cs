#pragma warning disable 0414, 1591
#region Designer generated code

using grpc = global::Grpc.Core;

namespace Launcher.Protocol {
  /// <summary>
  /// Provides methods to control room
  /// </summary>
  public static class UnityRoomService
  {
    /// <summary>
    /// This string forms the first half of every wire path, for example
    /// "/absproto.common.UnityRoomService/LaunchViewer". Client and server must agree on it
    /// exactly, so renaming it here without changing the peer makes every call fail to find its
    /// handler.
    /// </summary>
    static readonly string __ServiceName = "absproto.common.UnityRoomService";

    /// <summary>
    /// Each marshaller turns a message into bytes with ToByteArray and reads it back with the
    /// message type's own Parser. There is one marshaller per message type, and every method that
    /// carries that type reuses it.
    /// </summary>
    static readonly grpc::Marshaller<global::Launcher.Protocol.LaunchRequest> __Marshaller_absproto_common_LaunchRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.LaunchRequest.Parser.ParseFrom);
    /// <summary>
    /// GenericResponse is the reply type for most mutating calls and for both stream-close calls,
    /// so a change to this marshaller affects all of them at once.
    /// </summary>
    static readonly grpc::Marshaller<global::Launcher.Protocol.GenericResponse> __Marshaller_absproto_common_GenericResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.GenericResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.ShutdownRequest> __Marshaller_absproto_common_ShutdownRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.ShutdownRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.LoadSceneRequest> __Marshaller_absproto_common_LoadSceneRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.LoadSceneRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.SaveSceneRequest> __Marshaller_absproto_common_SaveSceneRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.SaveSceneRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.DeleteSceneRequest> __Marshaller_absproto_common_DeleteSceneRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.DeleteSceneRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.DisconnectUserRequest> __Marshaller_absproto_common_DisconnectUserRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.DisconnectUserRequest.Parser.ParseFrom);
    /// <summary>
    /// GenericRequest is the request for GetRoomStatus, GetTableStatus, GetUserRoomStatus and
    /// GetRoomPrivileges. Those calls are told apart only by their method name, not by what the
    /// request holds.
    /// </summary>
    static readonly grpc::Marshaller<global::Launcher.Protocol.GenericRequest> __Marshaller_absproto_common_GenericRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.GenericRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.RoomStatusResponse> __Marshaller_absproto_common_RoomStatusResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.RoomStatusResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.TableStatusResponse> __Marshaller_absproto_common_TableStatusResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.TableStatusResponse.Parser.ParseFrom);
    /// <summary>
    /// UserStatusRequest is shared by GetUserStatus and GetUserPrivileges, so any field added for
    /// one of them is also sent to the other.
    /// </summary>
    static readonly grpc::Marshaller<global::Launcher.Protocol.UserStatusRequest> __Marshaller_absproto_common_UserStatusRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.UserStatusRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.UserStatusResponse> __Marshaller_absproto_common_UserStatusResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.UserStatusResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.UserRoomStatusResponse> __Marshaller_absproto_common_UserRoomStatusResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.UserRoomStatusResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.UserSpectatorRequest> __Marshaller_absproto_common_UserSpectatorRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.UserSpectatorRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.ChangeRoomNameRequest> __Marshaller_absproto_common_ChangeRoomNameRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.ChangeRoomNameRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.UserMutedRequest> __Marshaller_absproto_common_UserMutedRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.UserMutedRequest.Parser.ParseFrom);
    /// <summary>
    /// RoomStatusStreamRequest serves four methods: it both opens and closes the room stream and
    /// the user-room stream.
    /// </summary>
    static readonly grpc::Marshaller<global::Launcher.Protocol.RoomStatusStreamRequest> __Marshaller_absproto_common_RoomStatusStreamRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.RoomStatusStreamRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.SetUserPrivilegesRequest> __Marshaller_absproto_common_SetUserPrivilegesRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.SetUserPrivilegesRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.UserPrivilegesStatusResponse> __Marshaller_absproto_common_UserPrivilegesStatusResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.UserPrivilegesStatusResponse.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.SetRoomPrivilegesRequest> __Marshaller_absproto_common_SetRoomPrivilegesRequest = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.SetRoomPrivilegesRequest.Parser.ParseFrom);
    static readonly grpc::Marshaller<global::Launcher.Protocol.RoomPrivilegesStatusResponse> __Marshaller_absproto_common_RoomPrivilegesStatusResponse = grpc::Marshallers.Create((arg) => global::Google.Protobuf.MessageExtensions.ToByteArray(arg), global::Launcher.Protocol.RoomPrivilegesStatusResponse.Parser.ParseFrom);

    /// <summary>
    /// The method name string is the second half of the wire path and must match the server's name
    /// exactly. The MethodType must match the kind of handler bound in BindService, otherwise the
    /// call is rejected.
    /// </summary>
    static readonly grpc::Method<global::Launcher.Protocol.LaunchRequest, global::Launcher.Protocol.GenericResponse> __Method_LaunchViewer = new grpc::Method<global::Launcher.Protocol.LaunchRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "LaunchViewer",
        __Marshaller_absproto_common_LaunchRequest,
        __Marshaller_absproto_common_GenericResponse);

    static readonly grpc::Method<global::Launcher.Protocol.ShutdownRequest, global::Launcher.Protocol.GenericResponse> __Method_ShutdownViewer = new grpc::Method<global::Launcher.Protocol.ShutdownRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ShutdownViewer",
        __Marshaller_absproto_common_ShutdownRequest,
        __Marshaller_absproto_common_GenericResponse);

    static readonly grpc::Method<global::Launcher.Protocol.LoadSceneRequest, global::Launcher.Protocol.GenericResponse> __Method_LoadScene = new grpc::Method<global::Launcher.Protocol.LoadSceneRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "LoadScene",
        __Marshaller_absproto_common_LoadSceneRequest,
        __Marshaller_absproto_common_GenericResponse);

    static readonly grpc::Method<global::Launcher.Protocol.SaveSceneRequest, global::Launcher.Protocol.GenericResponse> __Method_SaveScene = new grpc::Method<global::Launcher.Protocol.SaveSceneRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SaveScene",
        __Marshaller_absproto_common_SaveSceneRequest,
        __Marshaller_absproto_common_GenericResponse);

    static readonly grpc::Method<global::Launcher.Protocol.DeleteSceneRequest, global::Launcher.Protocol.GenericResponse> __Method_DeleteScene = new grpc::Method<global::Launcher.Protocol.DeleteSceneRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DeleteScene",
        __Marshaller_absproto_common_DeleteSceneRequest,
        __Marshaller_absproto_common_GenericResponse);

    static readonly grpc::Method<global::Launcher.Protocol.DisconnectUserRequest, global::Launcher.Protocol.GenericResponse> __Method_DisconnectUser = new grpc::Method<global::Launcher.Protocol.DisconnectUserRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "DisconnectUser",
        __Marshaller_absproto_common_DisconnectUserRequest,
        __Marshaller_absproto_common_GenericResponse);

    /// <summary>
    /// Four calls share the GenericRequest input. Only the name and the reply marshaller decide
    /// which one runs.
    /// </summary>
    static readonly grpc::Method<global::Launcher.Protocol.GenericRequest, global::Launcher.Protocol.RoomStatusResponse> __Method_GetRoomStatus = new grpc::Method<global::Launcher.Protocol.GenericRequest, global::Launcher.Protocol.RoomStatusResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetRoomStatus",
        __Marshaller_absproto_common_GenericRequest,
        __Marshaller_absproto_common_RoomStatusResponse);

    static readonly grpc::Method<global::Launcher.Protocol.GenericRequest, global::Launcher.Protocol.TableStatusResponse> __Method_GetTableStatus = new grpc::Method<global::Launcher.Protocol.GenericRequest, global::Launcher.Protocol.TableStatusResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetTableStatus",
        __Marshaller_absproto_common_GenericRequest,
        __Marshaller_absproto_common_TableStatusResponse);

    static readonly grpc::Method<global::Launcher.Protocol.UserStatusRequest, global::Launcher.Protocol.UserStatusResponse> __Method_GetUserStatus = new grpc::Method<global::Launcher.Protocol.UserStatusRequest, global::Launcher.Protocol.UserStatusResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUserStatus",
        __Marshaller_absproto_common_UserStatusRequest,
        __Marshaller_absproto_common_UserStatusResponse);

    static readonly grpc::Method<global::Launcher.Protocol.GenericRequest, global::Launcher.Protocol.UserRoomStatusResponse> __Method_GetUserRoomStatus = new grpc::Method<global::Launcher.Protocol.GenericRequest, global::Launcher.Protocol.UserRoomStatusResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUserRoomStatus",
        __Marshaller_absproto_common_GenericRequest,
        __Marshaller_absproto_common_UserRoomStatusResponse);

    static readonly grpc::Method<global::Launcher.Protocol.UserSpectatorRequest, global::Launcher.Protocol.GenericResponse> __Method_SetUserSpectatorStatus = new grpc::Method<global::Launcher.Protocol.UserSpectatorRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetUserSpectatorStatus",
        __Marshaller_absproto_common_UserSpectatorRequest,
        __Marshaller_absproto_common_GenericResponse);

    static readonly grpc::Method<global::Launcher.Protocol.ChangeRoomNameRequest, global::Launcher.Protocol.GenericResponse> __Method_ChangeRoomName = new grpc::Method<global::Launcher.Protocol.ChangeRoomNameRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "ChangeRoomName",
        __Marshaller_absproto_common_ChangeRoomNameRequest,
        __Marshaller_absproto_common_GenericResponse);

    static readonly grpc::Method<global::Launcher.Protocol.UserMutedRequest, global::Launcher.Protocol.GenericResponse> __Method_SetUserMutedStatus = new grpc::Method<global::Launcher.Protocol.UserMutedRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetUserMutedStatus",
        __Marshaller_absproto_common_UserMutedRequest,
        __Marshaller_absproto_common_GenericResponse);

    /// <summary>
    /// This is ServerStreaming, so one request yields many RoomStatusResponse messages. The client
    /// gets an AsyncServerStreamingCall instead of a single reply.
    /// </summary>
    static readonly grpc::Method<global::Launcher.Protocol.RoomStatusStreamRequest, global::Launcher.Protocol.RoomStatusResponse> __Method_GetRoomStatusStream = new grpc::Method<global::Launcher.Protocol.RoomStatusStreamRequest, global::Launcher.Protocol.RoomStatusResponse>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "GetRoomStatusStream",
        __Marshaller_absproto_common_RoomStatusStreamRequest,
        __Marshaller_absproto_common_RoomStatusResponse);

    /// <summary>
    /// The stream is closed by a separate unary call that takes the same request type used to open
    /// it. The open stream itself is not used to end it.
    /// </summary>
    static readonly grpc::Method<global::Launcher.Protocol.RoomStatusStreamRequest, global::Launcher.Protocol.GenericResponse> __Method_CloseRoomStatusStream = new grpc::Method<global::Launcher.Protocol.RoomStatusStreamRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "CloseRoomStatusStream",
        __Marshaller_absproto_common_RoomStatusStreamRequest,
        __Marshaller_absproto_common_GenericResponse);

    /// <summary>
    /// This is the user-room counterpart of the room stream: the same request type and the same
    /// streaming kind, but it yields UserRoomStatusResponse messages.
    /// </summary>
    static readonly grpc::Method<global::Launcher.Protocol.RoomStatusStreamRequest, global::Launcher.Protocol.UserRoomStatusResponse> __Method_GetUserRoomStatusStream = new grpc::Method<global::Launcher.Protocol.RoomStatusStreamRequest, global::Launcher.Protocol.UserRoomStatusResponse>(
        grpc::MethodType.ServerStreaming,
        __ServiceName,
        "GetUserRoomStatusStream",
        __Marshaller_absproto_common_RoomStatusStreamRequest,
        __Marshaller_absproto_common_UserRoomStatusResponse);

    /// <summary>
    /// This is the unary close call paired with GetUserRoomStatusStream, mirroring
    /// CloseRoomStatusStream.
    /// </summary>
    static readonly grpc::Method<global::Launcher.Protocol.RoomStatusStreamRequest, global::Launcher.Protocol.GenericResponse> __Method_CloseUserRoomStatusStream = new grpc::Method<global::Launcher.Protocol.RoomStatusStreamRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "CloseUserRoomStatusStream",
        __Marshaller_absproto_common_RoomStatusStreamRequest,
        __Marshaller_absproto_common_GenericResponse);

    static readonly grpc::Method<global::Launcher.Protocol.SetUserPrivilegesRequest, global::Launcher.Protocol.GenericResponse> __Method_SetUserPrivileges = new grpc::Method<global::Launcher.Protocol.SetUserPrivilegesRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetUserPrivileges",
        __Marshaller_absproto_common_SetUserPrivilegesRequest,
        __Marshaller_absproto_common_GenericResponse);

    /// <summary>
    /// GetUserPrivileges reuses the UserStatusRequest input and returns a privileges-specific
    /// reply.
    /// </summary>
    static readonly grpc::Method<global::Launcher.Protocol.UserStatusRequest, global::Launcher.Protocol.UserPrivilegesStatusResponse> __Method_GetUserPrivileges = new grpc::Method<global::Launcher.Protocol.UserStatusRequest, global::Launcher.Protocol.UserPrivilegesStatusResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetUserPrivileges",
        __Marshaller_absproto_common_UserStatusRequest,
        __Marshaller_absproto_common_UserPrivilegesStatusResponse);

    static readonly grpc::Method<global::Launcher.Protocol.SetRoomPrivilegesRequest, global::Launcher.Protocol.GenericResponse> __Method_SetRoomPrivileges = new grpc::Method<global::Launcher.Protocol.SetRoomPrivilegesRequest, global::Launcher.Protocol.GenericResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "SetRoomPrivileges",
        __Marshaller_absproto_common_SetRoomPrivilegesRequest,
        __Marshaller_absproto_common_GenericResponse);

    /// <summary>
    /// Room-level privileges are queried with the bare GenericRequest and set with
    /// SetRoomPrivilegesRequest, so the set and get calls are not symmetric in their input types.
    /// </summary>
    static readonly grpc::Method<global::Launcher.Protocol.GenericRequest, global::Launcher.Protocol.RoomPrivilegesStatusResponse> __Method_GetRoomPrivileges = new grpc::Method<global::Launcher.Protocol.GenericRequest, global::Launcher.Protocol.RoomPrivilegesStatusResponse>(
        grpc::MethodType.Unary,
        __ServiceName,
        "GetRoomPrivileges",
        __Marshaller_absproto_common_GenericRequest,
        __Marshaller_absproto_common_RoomPrivilegesStatusResponse);

    /// <summary>Service descriptor</summary>
    public static global::Google.Protobuf.Reflection.ServiceDescriptor Descriptor
    {
      // Index 0 means this service must stay the first service declared in the descriptor. If
      // another service is put ahead of it, this property returns the wrong descriptor.
      get { return global::Launcher.Protocol.CommonReflection.Descriptor.Services[0]; }
    }

    /// <summary>Base class for server-side implementations of UnityRoomService</summary>
    [grpc::BindServiceMethod(typeof(UnityRoomService), "BindService")]
    public abstract class UnityRoomServiceBase
    {
      /// <summary>
      /// Launch a new Unity viewer
      /// @returns
      ///  - Success: Launch was successful
      ///  - ArgumentError: Room number is not registered
      ///  - TimeoutError: A response was not received from the viewer after launch
      ///  - InvalidOperation: Viewer is already launched
      ///  - InternalError: Failed to launch the room or internal error occured
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> LaunchViewer(global::Launcher.Protocol.LaunchRequest request, grpc::ServerCallContext context)
      {
        // Any handler left without an override answers with StatusCode.Unimplemented and an empty
        // message. A subclass only needs to override the calls it actually serves.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Close a Unity viewer
      /// @returns
      ///  - Success: Viewer is closed
      ///  - ArgumentError: Room number is not registered
      ///  - TimeoutError: A response was not received from the viewer after deleting
      ///  - InternalError: An internal error or error while saving the viewer occurred
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> ShutdownViewer(global::Launcher.Protocol.ShutdownRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Load a scene in the viewer
      /// @returns
      ///  - Success: A scene has loaded successfully
      ///  - ArgumentError: When another scene is in the process of loading
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> LoadScene(global::Launcher.Protocol.LoadSceneRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Save a scene in the viewer
      /// @returns
      ///  - Success: A scene has been saved
      ///  - ArgumentError: Save Scene Id is equal to or less than 0, save scene number is greater than 30
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InvalidOperation: When a save is in progress
      ///  - InternalError: Save Failed / Loaded Scene is Invalid
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> SaveScene(global::Launcher.Protocol.SaveSceneRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Delete a previously saved scene
      /// @returns
      ///  - Success: Deletion of a save scene is completed
      ///  - ArgumentError: When the save scene number is incorrect
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: Failed to delete save scene
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> DeleteScene(global::Launcher.Protocol.DeleteSceneRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Disconnect only one user from a room
      /// @returns
      ///  - Success: Use has been disconnected from the room
      ///  - ArgumentError: Wrong user access token
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: User Not Found
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> DisconnectUser(global::Launcher.Protocol.DisconnectUserRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Gets the status of a room
      /// @returns
      ///  - Success: Return the status of a room
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.RoomStatusResponse> GetRoomStatus(global::Launcher.Protocol.GenericRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Gets the status of a table controlled by user
      /// @returns
      ///  - Success: Return the status of a table
      ///  - ArgumentError: Room number is equal to or less than 0, User is not in the room
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.TableStatusResponse> GetTableStatus(global::Launcher.Protocol.GenericRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Gets the status of a user
      /// @returns
      ///  - Success: User status acquisition success
      ///  - ArgumentError: Room number is equal to or less than 0, String of username or user id is empty
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: Failed to retrieve user status, User not found
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.UserStatusResponse> GetUserStatus(global::Launcher.Protocol.UserStatusRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Gets the status of a user's room
      /// @returns
      ///  - Success: User room status acquisition success
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: Failed to retrieve user room status, Room not found
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.UserRoomStatusResponse> GetUserRoomStatus(global::Launcher.Protocol.GenericRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Change the spectator status of a user
      /// @returns
      ///  - Success: Determined the spectator of a user
      ///  - ArgumentError: String of Room number equal to or less than 0 is empty, wrong user access token
      ///  - TimeoutError: No room information received from viewer after sending status query request
      ///  - InternalError: No user information
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> SetUserSpectatorStatus(global::Launcher.Protocol.UserSpectatorRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Change room name
      /// @returns
      ///  - Success: Successfully changed room name
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> ChangeRoomName(global::Launcher.Protocol.ChangeRoomNameRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Sets the muted state of a user
      /// @returns
      ///  - Success: User's muted status determination success
      ///  - ArgumentError: When the room number is negative, When the string of the user ID is empty
      ///  - TimeoutError: No room information received from viewer after sending status query request
      ///  - InternalError: No user information, room not found
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> SetUserMutedStatus(global::Launcher.Protocol.UserMutedRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Receiving room status stream
      /// @Success: Receiving room status stream successful
      /// @ArgumentError: If the room number is less than or equal to 0
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="responseStream">Used for sending responses back to the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>A task indicating completion of the handler.</returns>
      public virtual global::System.Threading.Tasks.Task GetRoomStatusStream(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::IServerStreamWriter<global::Launcher.Protocol.RoomStatusResponse> responseStream, grpc::ServerCallContext context)
      {
        // A streaming handler that is not overridden fails the same way before anything is written
        // to the response stream.
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Close room status stream
      /// @Success: Room status stream closed successfuliy
      /// @ArgumentError: If the room number is less than or equal to 0
      /// @TimeoutError: No response from viewer
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> CloseRoomStatusStream(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Receiving user room status stream
      /// @Success: User room status stream reception successful
      /// @ArgumentError: If the room number is less than or equal to 0
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="responseStream">Used for sending responses back to the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>A task indicating completion of the handler.</returns>
      public virtual global::System.Threading.Tasks.Task GetUserRoomStatusStream(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::IServerStreamWriter<global::Launcher.Protocol.UserRoomStatusResponse> responseStream, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Close user room status stream
      /// @Success: User room status stream closed successfuliy
      /// @ArgumentError: If the room number is less than or equal to 0
      /// @TimeoutError: No response from viewer
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> CloseUserRoomStatusStream(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Sets the privileges of the user.
      /// @returns
      ///  - Success: User's privilege change success
      ///  - ArgumentError: Room number is equal to or less than 0, User ID is an empty string
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: No matching user information, user not connected to room
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> SetUserPrivileges(global::Launcher.Protocol.SetUserPrivilegesRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Gets the privileges of the user.
      /// @returns
      ///  - Success: Query user privilege information request success
      ///  - ArgumentError: Room number is equal to or less than 0, User ID is an empty string
      ///  - TimeoutError: When there is no response from the viewer after sending a status query request
      ///  - InternalError: No user information, room not found
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.UserPrivilegesStatusResponse> GetUserPrivileges(global::Launcher.Protocol.UserStatusRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Configures the privileges of users in the room.
      /// @returns
      ///  - Success: Successfully changed privileges of all users in the room
      ///  - ArgumentError: Room number is less than or equal to 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.GenericResponse> SetRoomPrivileges(global::Launcher.Protocol.SetRoomPrivilegesRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

      /// <summary>
      /// Gets the privileges of users in the room.
      /// @returns
      ///  - Success: Query user privilege information request success
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there is no response from the viewer after sending a status query request = Bad news for users
      ///  - InternalError: Empty room
      /// </summary>
      /// <param name="request">The request received from the client.</param>
      /// <param name="context">The context of the server-side call handler being invoked.</param>
      /// <returns>The response to send back to the client (wrapped by a task).</returns>
      public virtual global::System.Threading.Tasks.Task<global::Launcher.Protocol.RoomPrivilegesStatusResponse> GetRoomPrivileges(global::Launcher.Protocol.GenericRequest request, grpc::ServerCallContext context)
      {
        throw new grpc::RpcException(new grpc::Status(grpc::StatusCode.Unimplemented, ""));
      }

    }

    /// <summary>Client for UnityRoomService</summary>
    public class UnityRoomServiceClient : grpc::ClientBase<UnityRoomServiceClient>
    {
      /// <summary>Creates a new client for UnityRoomService</summary>
      /// <param name="channel">The channel to use to make remote calls.</param>
      public UnityRoomServiceClient(grpc::ChannelBase channel) : base(channel)
      {
      }
      /// <summary>Creates a new client for UnityRoomService that uses a custom <c>CallInvoker</c>.</summary>
      /// <param name="callInvoker">The callInvoker to use to make remote calls.</param>
      public UnityRoomServiceClient(grpc::CallInvoker callInvoker) : base(callInvoker)
      {
      }
      /// <summary>Protected parameterless constructor to allow creation of test doubles.</summary>
      protected UnityRoomServiceClient() : base()
      {
      }
      /// <summary>Protected constructor to allow creation of configured clients.</summary>
      /// <param name="configuration">The client configuration.</param>
      protected UnityRoomServiceClient(ClientBaseConfiguration configuration) : base(configuration)
      {
      }

      /// <summary>
      /// Launch a new Unity viewer
      /// @returns
      ///  - Success: Launch was successful
      ///  - ArgumentError: Room number is not registered
      ///  - TimeoutError: A response was not received from the viewer after launch
      ///  - InvalidOperation: Viewer is already launched
      ///  - InternalError: Failed to launch the room or internal error occured
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse LaunchViewer(global::Launcher.Protocol.LaunchRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // This overload only packs headers, deadline and token into CallOptions. A null deadline
        // means the call has no deadline, and the default token never cancels.
        return LaunchViewer(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Launch a new Unity viewer
      /// @returns
      ///  - Success: Launch was successful
      ///  - ArgumentError: Room number is not registered
      ///  - TimeoutError: A response was not received from the viewer after launch
      ///  - InvalidOperation: Viewer is already launched
      ///  - InternalError: Failed to launch the room or internal error occured
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse LaunchViewer(global::Launcher.Protocol.LaunchRequest request, grpc::CallOptions options)
      {
        // The null second argument is the host, so the channel's default target is used. This call
        // blocks the calling thread until a reply or an error arrives.
        return CallInvoker.BlockingUnaryCall(__Method_LaunchViewer, null, options, request);
      }
      /// <summary>
      /// Launch a new Unity viewer
      /// @returns
      ///  - Success: Launch was successful
      ///  - ArgumentError: Room number is not registered
      ///  - TimeoutError: A response was not received from the viewer after launch
      ///  - InvalidOperation: Viewer is already launched
      ///  - InternalError: Failed to launch the room or internal error occured
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> LaunchViewerAsync(global::Launcher.Protocol.LaunchRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return LaunchViewerAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Launch a new Unity viewer
      /// @returns
      ///  - Success: Launch was successful
      ///  - ArgumentError: Room number is not registered
      ///  - TimeoutError: A response was not received from the viewer after launch
      ///  - InvalidOperation: Viewer is already launched
      ///  - InternalError: Failed to launch the room or internal error occured
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> LaunchViewerAsync(global::Launcher.Protocol.LaunchRequest request, grpc::CallOptions options)
      {
        // This returns at once with a call object. The reply and any RpcException come through
        // awaiting its ResponseAsync.
        return CallInvoker.AsyncUnaryCall(__Method_LaunchViewer, null, options, request);
      }
      /// <summary>
      /// Close a Unity viewer
      /// @returns
      ///  - Success: Viewer is closed
      ///  - ArgumentError: Room number is not registered
      ///  - TimeoutError: A response was not received from the viewer after deleting
      ///  - InternalError: An internal error or error while saving the viewer occurred
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse ShutdownViewer(global::Launcher.Protocol.ShutdownRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ShutdownViewer(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Close a Unity viewer
      /// @returns
      ///  - Success: Viewer is closed
      ///  - ArgumentError: Room number is not registered
      ///  - TimeoutError: A response was not received from the viewer after deleting
      ///  - InternalError: An internal error or error while saving the viewer occurred
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse ShutdownViewer(global::Launcher.Protocol.ShutdownRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_ShutdownViewer, null, options, request);
      }
      /// <summary>
      /// Close a Unity viewer
      /// @returns
      ///  - Success: Viewer is closed
      ///  - ArgumentError: Room number is not registered
      ///  - TimeoutError: A response was not received from the viewer after deleting
      ///  - InternalError: An internal error or error while saving the viewer occurred
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> ShutdownViewerAsync(global::Launcher.Protocol.ShutdownRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ShutdownViewerAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Close a Unity viewer
      /// @returns
      ///  - Success: Viewer is closed
      ///  - ArgumentError: Room number is not registered
      ///  - TimeoutError: A response was not received from the viewer after deleting
      ///  - InternalError: An internal error or error while saving the viewer occurred
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> ShutdownViewerAsync(global::Launcher.Protocol.ShutdownRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_ShutdownViewer, null, options, request);
      }
      /// <summary>
      /// Load a scene in the viewer
      /// @returns
      ///  - Success: A scene has loaded successfully
      ///  - ArgumentError: When another scene is in the process of loading
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse LoadScene(global::Launcher.Protocol.LoadSceneRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return LoadScene(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Load a scene in the viewer
      /// @returns
      ///  - Success: A scene has loaded successfully
      ///  - ArgumentError: When another scene is in the process of loading
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse LoadScene(global::Launcher.Protocol.LoadSceneRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_LoadScene, null, options, request);
      }
      /// <summary>
      /// Load a scene in the viewer
      /// @returns
      ///  - Success: A scene has loaded successfully
      ///  - ArgumentError: When another scene is in the process of loading
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> LoadSceneAsync(global::Launcher.Protocol.LoadSceneRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return LoadSceneAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Load a scene in the viewer
      /// @returns
      ///  - Success: A scene has loaded successfully
      ///  - ArgumentError: When another scene is in the process of loading
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> LoadSceneAsync(global::Launcher.Protocol.LoadSceneRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_LoadScene, null, options, request);
      }
      /// <summary>
      /// Save a scene in the viewer
      /// @returns
      ///  - Success: A scene has been saved
      ///  - ArgumentError: Save Scene Id is equal to or less than 0, save scene number is greater than 30
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InvalidOperation: When a save is in progress
      ///  - InternalError: Save Failed / Loaded Scene is Invalid
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse SaveScene(global::Launcher.Protocol.SaveSceneRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SaveScene(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Save a scene in the viewer
      /// @returns
      ///  - Success: A scene has been saved
      ///  - ArgumentError: Save Scene Id is equal to or less than 0, save scene number is greater than 30
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InvalidOperation: When a save is in progress
      ///  - InternalError: Save Failed / Loaded Scene is Invalid
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse SaveScene(global::Launcher.Protocol.SaveSceneRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_SaveScene, null, options, request);
      }
      /// <summary>
      /// Save a scene in the viewer
      /// @returns
      ///  - Success: A scene has been saved
      ///  - ArgumentError: Save Scene Id is equal to or less than 0, save scene number is greater than 30
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InvalidOperation: When a save is in progress
      ///  - InternalError: Save Failed / Loaded Scene is Invalid
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> SaveSceneAsync(global::Launcher.Protocol.SaveSceneRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SaveSceneAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Save a scene in the viewer
      /// @returns
      ///  - Success: A scene has been saved
      ///  - ArgumentError: Save Scene Id is equal to or less than 0, save scene number is greater than 30
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InvalidOperation: When a save is in progress
      ///  - InternalError: Save Failed / Loaded Scene is Invalid
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> SaveSceneAsync(global::Launcher.Protocol.SaveSceneRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_SaveScene, null, options, request);
      }
      /// <summary>
      /// Delete a previously saved scene
      /// @returns
      ///  - Success: Deletion of a save scene is completed
      ///  - ArgumentError: When the save scene number is incorrect
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: Failed to delete save scene
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse DeleteScene(global::Launcher.Protocol.DeleteSceneRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DeleteScene(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Delete a previously saved scene
      /// @returns
      ///  - Success: Deletion of a save scene is completed
      ///  - ArgumentError: When the save scene number is incorrect
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: Failed to delete save scene
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse DeleteScene(global::Launcher.Protocol.DeleteSceneRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_DeleteScene, null, options, request);
      }
      /// <summary>
      /// Delete a previously saved scene
      /// @returns
      ///  - Success: Deletion of a save scene is completed
      ///  - ArgumentError: When the save scene number is incorrect
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: Failed to delete save scene
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> DeleteSceneAsync(global::Launcher.Protocol.DeleteSceneRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DeleteSceneAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Delete a previously saved scene
      /// @returns
      ///  - Success: Deletion of a save scene is completed
      ///  - ArgumentError: When the save scene number is incorrect
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: Failed to delete save scene
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> DeleteSceneAsync(global::Launcher.Protocol.DeleteSceneRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_DeleteScene, null, options, request);
      }
      /// <summary>
      /// Disconnect only one user from a room
      /// @returns
      ///  - Success: Use has been disconnected from the room
      ///  - ArgumentError: Wrong user access token
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: User Not Found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse DisconnectUser(global::Launcher.Protocol.DisconnectUserRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DisconnectUser(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Disconnect only one user from a room
      /// @returns
      ///  - Success: Use has been disconnected from the room
      ///  - ArgumentError: Wrong user access token
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: User Not Found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse DisconnectUser(global::Launcher.Protocol.DisconnectUserRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_DisconnectUser, null, options, request);
      }
      /// <summary>
      /// Disconnect only one user from a room
      /// @returns
      ///  - Success: Use has been disconnected from the room
      ///  - ArgumentError: Wrong user access token
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: User Not Found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> DisconnectUserAsync(global::Launcher.Protocol.DisconnectUserRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return DisconnectUserAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Disconnect only one user from a room
      /// @returns
      ///  - Success: Use has been disconnected from the room
      ///  - ArgumentError: Wrong user access token
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: User Not Found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> DisconnectUserAsync(global::Launcher.Protocol.DisconnectUserRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_DisconnectUser, null, options, request);
      }
      /// <summary>
      /// Gets the status of a room
      /// @returns
      ///  - Success: Return the status of a room
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.RoomStatusResponse GetRoomStatus(global::Launcher.Protocol.GenericRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetRoomStatus(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Gets the status of a room
      /// @returns
      ///  - Success: Return the status of a room
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.RoomStatusResponse GetRoomStatus(global::Launcher.Protocol.GenericRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetRoomStatus, null, options, request);
      }
      /// <summary>
      /// Gets the status of a room
      /// @returns
      ///  - Success: Return the status of a room
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.RoomStatusResponse> GetRoomStatusAsync(global::Launcher.Protocol.GenericRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetRoomStatusAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Gets the status of a room
      /// @returns
      ///  - Success: Return the status of a room
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.RoomStatusResponse> GetRoomStatusAsync(global::Launcher.Protocol.GenericRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetRoomStatus, null, options, request);
      }
      /// <summary>
      /// Gets the status of a table controlled by user
      /// @returns
      ///  - Success: Return the status of a table
      ///  - ArgumentError: Room number is equal to or less than 0, User is not in the room
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.TableStatusResponse GetTableStatus(global::Launcher.Protocol.GenericRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetTableStatus(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Gets the status of a table controlled by user
      /// @returns
      ///  - Success: Return the status of a table
      ///  - ArgumentError: Room number is equal to or less than 0, User is not in the room
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.TableStatusResponse GetTableStatus(global::Launcher.Protocol.GenericRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetTableStatus, null, options, request);
      }
      /// <summary>
      /// Gets the status of a table controlled by user
      /// @returns
      ///  - Success: Return the status of a table
      ///  - ArgumentError: Room number is equal to or less than 0, User is not in the room
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.TableStatusResponse> GetTableStatusAsync(global::Launcher.Protocol.GenericRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetTableStatusAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Gets the status of a table controlled by user
      /// @returns
      ///  - Success: Return the status of a table
      ///  - ArgumentError: Room number is equal to or less than 0, User is not in the room
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.TableStatusResponse> GetTableStatusAsync(global::Launcher.Protocol.GenericRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetTableStatus, null, options, request);
      }
      /// <summary>
      /// Gets the status of a user
      /// @returns
      ///  - Success: User status acquisition success
      ///  - ArgumentError: Room number is equal to or less than 0, String of username or user id is empty
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: Failed to retrieve user status, User not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.UserStatusResponse GetUserStatus(global::Launcher.Protocol.UserStatusRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetUserStatus(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Gets the status of a user
      /// @returns
      ///  - Success: User status acquisition success
      ///  - ArgumentError: Room number is equal to or less than 0, String of username or user id is empty
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: Failed to retrieve user status, User not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.UserStatusResponse GetUserStatus(global::Launcher.Protocol.UserStatusRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetUserStatus, null, options, request);
      }
      /// <summary>
      /// Gets the status of a user
      /// @returns
      ///  - Success: User status acquisition success
      ///  - ArgumentError: Room number is equal to or less than 0, String of username or user id is empty
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: Failed to retrieve user status, User not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.UserStatusResponse> GetUserStatusAsync(global::Launcher.Protocol.UserStatusRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetUserStatusAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Gets the status of a user
      /// @returns
      ///  - Success: User status acquisition success
      ///  - ArgumentError: Room number is equal to or less than 0, String of username or user id is empty
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: Failed to retrieve user status, User not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.UserStatusResponse> GetUserStatusAsync(global::Launcher.Protocol.UserStatusRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetUserStatus, null, options, request);
      }
      /// <summary>
      /// Gets the status of a user's room
      /// @returns
      ///  - Success: User room status acquisition success
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: Failed to retrieve user room status, Room not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.UserRoomStatusResponse GetUserRoomStatus(global::Launcher.Protocol.GenericRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetUserRoomStatus(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Gets the status of a user's room
      /// @returns
      ///  - Success: User room status acquisition success
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: Failed to retrieve user room status, Room not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.UserRoomStatusResponse GetUserRoomStatus(global::Launcher.Protocol.GenericRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetUserRoomStatus, null, options, request);
      }
      /// <summary>
      /// Gets the status of a user's room
      /// @returns
      ///  - Success: User room status acquisition success
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: Failed to retrieve user room status, Room not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.UserRoomStatusResponse> GetUserRoomStatusAsync(global::Launcher.Protocol.GenericRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetUserRoomStatusAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Gets the status of a user's room
      /// @returns
      ///  - Success: User room status acquisition success
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: Failed to retrieve user room status, Room not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.UserRoomStatusResponse> GetUserRoomStatusAsync(global::Launcher.Protocol.GenericRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetUserRoomStatus, null, options, request);
      }
      /// <summary>
      /// Change the spectator status of a user
      /// @returns
      ///  - Success: Determined the spectator of a user
      ///  - ArgumentError: String of Room number equal to or less than 0 is empty, wrong user access token
      ///  - TimeoutError: No room information received from viewer after sending status query request
      ///  - InternalError: No user information
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse SetUserSpectatorStatus(global::Launcher.Protocol.UserSpectatorRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetUserSpectatorStatus(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Change the spectator status of a user
      /// @returns
      ///  - Success: Determined the spectator of a user
      ///  - ArgumentError: String of Room number equal to or less than 0 is empty, wrong user access token
      ///  - TimeoutError: No room information received from viewer after sending status query request
      ///  - InternalError: No user information
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse SetUserSpectatorStatus(global::Launcher.Protocol.UserSpectatorRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_SetUserSpectatorStatus, null, options, request);
      }
      /// <summary>
      /// Change the spectator status of a user
      /// @returns
      ///  - Success: Determined the spectator of a user
      ///  - ArgumentError: String of Room number equal to or less than 0 is empty, wrong user access token
      ///  - TimeoutError: No room information received from viewer after sending status query request
      ///  - InternalError: No user information
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> SetUserSpectatorStatusAsync(global::Launcher.Protocol.UserSpectatorRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetUserSpectatorStatusAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Change the spectator status of a user
      /// @returns
      ///  - Success: Determined the spectator of a user
      ///  - ArgumentError: String of Room number equal to or less than 0 is empty, wrong user access token
      ///  - TimeoutError: No room information received from viewer after sending status query request
      ///  - InternalError: No user information
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> SetUserSpectatorStatusAsync(global::Launcher.Protocol.UserSpectatorRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_SetUserSpectatorStatus, null, options, request);
      }
      /// <summary>
      /// Change room name
      /// @returns
      ///  - Success: Successfully changed room name
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse ChangeRoomName(global::Launcher.Protocol.ChangeRoomNameRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ChangeRoomName(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Change room name
      /// @returns
      ///  - Success: Successfully changed room name
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse ChangeRoomName(global::Launcher.Protocol.ChangeRoomNameRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_ChangeRoomName, null, options, request);
      }
      /// <summary>
      /// Change room name
      /// @returns
      ///  - Success: Successfully changed room name
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> ChangeRoomNameAsync(global::Launcher.Protocol.ChangeRoomNameRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return ChangeRoomNameAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Change room name
      /// @returns
      ///  - Success: Successfully changed room name
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> ChangeRoomNameAsync(global::Launcher.Protocol.ChangeRoomNameRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_ChangeRoomName, null, options, request);
      }
      /// <summary>
      /// Sets the muted state of a user
      /// @returns
      ///  - Success: User's muted status determination success
      ///  - ArgumentError: When the room number is negative, When the string of the user ID is empty
      ///  - TimeoutError: No room information received from viewer after sending status query request
      ///  - InternalError: No user information, room not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse SetUserMutedStatus(global::Launcher.Protocol.UserMutedRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetUserMutedStatus(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Sets the muted state of a user
      /// @returns
      ///  - Success: User's muted status determination success
      ///  - ArgumentError: When the room number is negative, When the string of the user ID is empty
      ///  - TimeoutError: No room information received from viewer after sending status query request
      ///  - InternalError: No user information, room not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse SetUserMutedStatus(global::Launcher.Protocol.UserMutedRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_SetUserMutedStatus, null, options, request);
      }
      /// <summary>
      /// Sets the muted state of a user
      /// @returns
      ///  - Success: User's muted status determination success
      ///  - ArgumentError: When the room number is negative, When the string of the user ID is empty
      ///  - TimeoutError: No room information received from viewer after sending status query request
      ///  - InternalError: No user information, room not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> SetUserMutedStatusAsync(global::Launcher.Protocol.UserMutedRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetUserMutedStatusAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Sets the muted state of a user
      /// @returns
      ///  - Success: User's muted status determination success
      ///  - ArgumentError: When the room number is negative, When the string of the user ID is empty
      ///  - TimeoutError: No room information received from viewer after sending status query request
      ///  - InternalError: No user information, room not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> SetUserMutedStatusAsync(global::Launcher.Protocol.UserMutedRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_SetUserMutedStatus, null, options, request);
      }
      /// <summary>
      /// Receiving room status stream
      /// @Success: Receiving room status stream successful
      /// @ArgumentError: If the room number is less than or equal to 0
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncServerStreamingCall<global::Launcher.Protocol.RoomStatusResponse> GetRoomStatusStream(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        // Streaming calls have only an asynchronous form. No blocking overload exists for them.
        return GetRoomStatusStream(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Receiving room status stream
      /// @Success: Receiving room status stream successful
      /// @ArgumentError: If the room number is less than or equal to 0
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncServerStreamingCall<global::Launcher.Protocol.RoomStatusResponse> GetRoomStatusStream(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::CallOptions options)
      {
        // The returned call owns the open stream. Replies are read from its ResponseStream until
        // the server finishes or the call is cancelled.
        return CallInvoker.AsyncServerStreamingCall(__Method_GetRoomStatusStream, null, options, request);
      }
      /// <summary>
      /// Close room status stream
      /// @Success: Room status stream closed successfuliy
      /// @ArgumentError: If the room number is less than or equal to 0
      /// @TimeoutError: No response from viewer
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse CloseRoomStatusStream(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return CloseRoomStatusStream(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Close room status stream
      /// @Success: Room status stream closed successfuliy
      /// @ArgumentError: If the room number is less than or equal to 0
      /// @TimeoutError: No response from viewer
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse CloseRoomStatusStream(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::CallOptions options)
      {
        // The close call blocks like any other unary call, independent of the stream it closes.
        return CallInvoker.BlockingUnaryCall(__Method_CloseRoomStatusStream, null, options, request);
      }
      /// <summary>
      /// Close room status stream
      /// @Success: Room status stream closed successfuliy
      /// @ArgumentError: If the room number is less than or equal to 0
      /// @TimeoutError: No response from viewer
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> CloseRoomStatusStreamAsync(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return CloseRoomStatusStreamAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Close room status stream
      /// @Success: Room status stream closed successfuliy
      /// @ArgumentError: If the room number is less than or equal to 0
      /// @TimeoutError: No response from viewer
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> CloseRoomStatusStreamAsync(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_CloseRoomStatusStream, null, options, request);
      }
      /// <summary>
      /// Receiving user room status stream
      /// @Success: User room status stream reception successful
      /// @ArgumentError: If the room number is less than or equal to 0
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncServerStreamingCall<global::Launcher.Protocol.UserRoomStatusResponse> GetUserRoomStatusStream(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetUserRoomStatusStream(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Receiving user room status stream
      /// @Success: User room status stream reception successful
      /// @ArgumentError: If the room number is less than or equal to 0
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncServerStreamingCall<global::Launcher.Protocol.UserRoomStatusResponse> GetUserRoomStatusStream(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncServerStreamingCall(__Method_GetUserRoomStatusStream, null, options, request);
      }
      /// <summary>
      /// Close user room status stream
      /// @Success: User room status stream closed successfuliy
      /// @ArgumentError: If the room number is less than or equal to 0
      /// @TimeoutError: No response from viewer
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse CloseUserRoomStatusStream(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return CloseUserRoomStatusStream(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Close user room status stream
      /// @Success: User room status stream closed successfuliy
      /// @ArgumentError: If the room number is less than or equal to 0
      /// @TimeoutError: No response from viewer
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse CloseUserRoomStatusStream(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_CloseUserRoomStatusStream, null, options, request);
      }
      /// <summary>
      /// Close user room status stream
      /// @Success: User room status stream closed successfuliy
      /// @ArgumentError: If the room number is less than or equal to 0
      /// @TimeoutError: No response from viewer
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> CloseUserRoomStatusStreamAsync(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return CloseUserRoomStatusStreamAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Close user room status stream
      /// @Success: User room status stream closed successfuliy
      /// @ArgumentError: If the room number is less than or equal to 0
      /// @TimeoutError: No response from viewer
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> CloseUserRoomStatusStreamAsync(global::Launcher.Protocol.RoomStatusStreamRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_CloseUserRoomStatusStream, null, options, request);
      }
      /// <summary>
      /// Sets the privileges of the user.
      /// @returns
      ///  - Success: User's privilege change success
      ///  - ArgumentError: Room number is equal to or less than 0, User ID is an empty string
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: No matching user information, user not connected to room
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse SetUserPrivileges(global::Launcher.Protocol.SetUserPrivilegesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetUserPrivileges(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Sets the privileges of the user.
      /// @returns
      ///  - Success: User's privilege change success
      ///  - ArgumentError: Room number is equal to or less than 0, User ID is an empty string
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: No matching user information, user not connected to room
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse SetUserPrivileges(global::Launcher.Protocol.SetUserPrivilegesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_SetUserPrivileges, null, options, request);
      }
      /// <summary>
      /// Sets the privileges of the user.
      /// @returns
      ///  - Success: User's privilege change success
      ///  - ArgumentError: Room number is equal to or less than 0, User ID is an empty string
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: No matching user information, user not connected to room
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> SetUserPrivilegesAsync(global::Launcher.Protocol.SetUserPrivilegesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetUserPrivilegesAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Sets the privileges of the user.
      /// @returns
      ///  - Success: User's privilege change success
      ///  - ArgumentError: Room number is equal to or less than 0, User ID is an empty string
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      ///  - InternalError: No matching user information, user not connected to room
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> SetUserPrivilegesAsync(global::Launcher.Protocol.SetUserPrivilegesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_SetUserPrivileges, null, options, request);
      }
      /// <summary>
      /// Gets the privileges of the user.
      /// @returns
      ///  - Success: Query user privilege information request success
      ///  - ArgumentError: Room number is equal to or less than 0, User ID is an empty string
      ///  - TimeoutError: When there is no response from the viewer after sending a status query request
      ///  - InternalError: No user information, room not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.UserPrivilegesStatusResponse GetUserPrivileges(global::Launcher.Protocol.UserStatusRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetUserPrivileges(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Gets the privileges of the user.
      /// @returns
      ///  - Success: Query user privilege information request success
      ///  - ArgumentError: Room number is equal to or less than 0, User ID is an empty string
      ///  - TimeoutError: When there is no response from the viewer after sending a status query request
      ///  - InternalError: No user information, room not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.UserPrivilegesStatusResponse GetUserPrivileges(global::Launcher.Protocol.UserStatusRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetUserPrivileges, null, options, request);
      }
      /// <summary>
      /// Gets the privileges of the user.
      /// @returns
      ///  - Success: Query user privilege information request success
      ///  - ArgumentError: Room number is equal to or less than 0, User ID is an empty string
      ///  - TimeoutError: When there is no response from the viewer after sending a status query request
      ///  - InternalError: No user information, room not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.UserPrivilegesStatusResponse> GetUserPrivilegesAsync(global::Launcher.Protocol.UserStatusRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetUserPrivilegesAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Gets the privileges of the user.
      /// @returns
      ///  - Success: Query user privilege information request success
      ///  - ArgumentError: Room number is equal to or less than 0, User ID is an empty string
      ///  - TimeoutError: When there is no response from the viewer after sending a status query request
      ///  - InternalError: No user information, room not found
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.UserPrivilegesStatusResponse> GetUserPrivilegesAsync(global::Launcher.Protocol.UserStatusRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetUserPrivileges, null, options, request);
      }
      /// <summary>
      /// Configures the privileges of users in the room.
      /// @returns
      ///  - Success: Successfully changed privileges of all users in the room
      ///  - ArgumentError: Room number is less than or equal to 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse SetRoomPrivileges(global::Launcher.Protocol.SetRoomPrivilegesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetRoomPrivileges(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Configures the privileges of users in the room.
      /// @returns
      ///  - Success: Successfully changed privileges of all users in the room
      ///  - ArgumentError: Room number is less than or equal to 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.GenericResponse SetRoomPrivileges(global::Launcher.Protocol.SetRoomPrivilegesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_SetRoomPrivileges, null, options, request);
      }
      /// <summary>
      /// Configures the privileges of users in the room.
      /// @returns
      ///  - Success: Successfully changed privileges of all users in the room
      ///  - ArgumentError: Room number is less than or equal to 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> SetRoomPrivilegesAsync(global::Launcher.Protocol.SetRoomPrivilegesRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return SetRoomPrivilegesAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Configures the privileges of users in the room.
      /// @returns
      ///  - Success: Successfully changed privileges of all users in the room
      ///  - ArgumentError: Room number is less than or equal to 0
      ///  - TimeoutError: When there was no response from the viewer after sending a request
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.GenericResponse> SetRoomPrivilegesAsync(global::Launcher.Protocol.SetRoomPrivilegesRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_SetRoomPrivileges, null, options, request);
      }
      /// <summary>
      /// Gets the privileges of users in the room.
      /// @returns
      ///  - Success: Query user privilege information request success
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there is no response from the viewer after sending a status query request = Bad news for users
      ///  - InternalError: Empty room
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.RoomPrivilegesStatusResponse GetRoomPrivileges(global::Launcher.Protocol.GenericRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetRoomPrivileges(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Gets the privileges of users in the room.
      /// @returns
      ///  - Success: Query user privilege information request success
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there is no response from the viewer after sending a status query request = Bad news for users
      ///  - InternalError: Empty room
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The response received from the server.</returns>
      public virtual global::Launcher.Protocol.RoomPrivilegesStatusResponse GetRoomPrivileges(global::Launcher.Protocol.GenericRequest request, grpc::CallOptions options)
      {
        return CallInvoker.BlockingUnaryCall(__Method_GetRoomPrivileges, null, options, request);
      }
      /// <summary>
      /// Gets the privileges of users in the room.
      /// @returns
      ///  - Success: Query user privilege information request success
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there is no response from the viewer after sending a status query request = Bad news for users
      ///  - InternalError: Empty room
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="headers">The initial metadata to send with the call. This parameter is optional.</param>
      /// <param name="deadline">An optional deadline for the call. The call will be cancelled if deadline is hit.</param>
      /// <param name="cancellationToken">An optional token for canceling the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.RoomPrivilegesStatusResponse> GetRoomPrivilegesAsync(global::Launcher.Protocol.GenericRequest request, grpc::Metadata headers = null, global::System.DateTime? deadline = null, global::System.Threading.CancellationToken cancellationToken = default(global::System.Threading.CancellationToken))
      {
        return GetRoomPrivilegesAsync(request, new grpc::CallOptions(headers, deadline, cancellationToken));
      }
      /// <summary>
      /// Gets the privileges of users in the room.
      /// @returns
      ///  - Success: Query user privilege information request success
      ///  - ArgumentError: Room number is equal to or less than 0
      ///  - TimeoutError: When there is no response from the viewer after sending a status query request = Bad news for users
      ///  - InternalError: Empty room
      /// </summary>
      /// <param name="request">The request to send to the server.</param>
      /// <param name="options">The options for the call.</param>
      /// <returns>The call object.</returns>
      public virtual grpc::AsyncUnaryCall<global::Launcher.Protocol.RoomPrivilegesStatusResponse> GetRoomPrivilegesAsync(global::Launcher.Protocol.GenericRequest request, grpc::CallOptions options)
      {
        return CallInvoker.AsyncUnaryCall(__Method_GetRoomPrivileges, null, options, request);
      }
      /// <summary>Creates a new instance of client from given <c>ClientBaseConfiguration</c>.</summary>
      protected override UnityRoomServiceClient NewInstance(ClientBaseConfiguration configuration)
      {
        // ClientBase calls this when deriving a client from a new configuration, for example
        // WithHost. Without it, those helpers cannot produce a client of this type.
        return new UnityRoomServiceClient(configuration);
      }
    }

    /// <summary>Creates service definition that can be registered with a server</summary>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static grpc::ServerServiceDefinition BindService(UnityRoomServiceBase serviceImpl)
    {
      // Every method is registered once, pairing its descriptor with the matching handler of
      // serviceImpl. A method left out here is unknown to the server, and clients receive
      // Unimplemented for it.
      return grpc::ServerServiceDefinition.CreateBuilder()
          .AddMethod(__Method_LaunchViewer, serviceImpl.LaunchViewer)
          .AddMethod(__Method_ShutdownViewer, serviceImpl.ShutdownViewer)
          .AddMethod(__Method_LoadScene, serviceImpl.LoadScene)
          .AddMethod(__Method_SaveScene, serviceImpl.SaveScene)
          .AddMethod(__Method_DeleteScene, serviceImpl.DeleteScene)
          .AddMethod(__Method_DisconnectUser, serviceImpl.DisconnectUser)
          .AddMethod(__Method_GetRoomStatus, serviceImpl.GetRoomStatus)
          .AddMethod(__Method_GetTableStatus, serviceImpl.GetTableStatus)
          .AddMethod(__Method_GetUserStatus, serviceImpl.GetUserStatus)
          .AddMethod(__Method_GetUserRoomStatus, serviceImpl.GetUserRoomStatus)
          .AddMethod(__Method_SetUserSpectatorStatus, serviceImpl.SetUserSpectatorStatus)
          .AddMethod(__Method_ChangeRoomName, serviceImpl.ChangeRoomName)
          .AddMethod(__Method_SetUserMutedStatus, serviceImpl.SetUserMutedStatus)
          .AddMethod(__Method_GetRoomStatusStream, serviceImpl.GetRoomStatusStream)
          .AddMethod(__Method_CloseRoomStatusStream, serviceImpl.CloseRoomStatusStream)
          .AddMethod(__Method_GetUserRoomStatusStream, serviceImpl.GetUserRoomStatusStream)
          .AddMethod(__Method_CloseUserRoomStatusStream, serviceImpl.CloseUserRoomStatusStream)
          .AddMethod(__Method_SetUserPrivileges, serviceImpl.SetUserPrivileges)
          .AddMethod(__Method_GetUserPrivileges, serviceImpl.GetUserPrivileges)
          .AddMethod(__Method_SetRoomPrivileges, serviceImpl.SetRoomPrivileges)
          .AddMethod(__Method_GetRoomPrivileges, serviceImpl.GetRoomPrivileges).Build();
    }

    /// <summary>Register service method with a service binder with or without implementation. Useful when customizing the service binding logic.</summary>
    /// <param name="serviceBinder">Service methods will be bound by calling <c>AddMethod</c> on this object.</param>
    /// <param name="serviceImpl">An object implementing the server-side handling logic.</param>
    public static void BindService(grpc::ServiceBinderBase serviceBinder, UnityRoomServiceBase serviceImpl)
    {
      // When serviceImpl is null, each method is registered without a handler. This lets a binder
      // collect the method list without a live implementation.
      serviceBinder.AddMethod(__Method_LaunchViewer, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.LaunchRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.LaunchViewer));
      serviceBinder.AddMethod(__Method_ShutdownViewer, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.ShutdownRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.ShutdownViewer));
      serviceBinder.AddMethod(__Method_LoadScene, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.LoadSceneRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.LoadScene));
      serviceBinder.AddMethod(__Method_SaveScene, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.SaveSceneRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.SaveScene));
      serviceBinder.AddMethod(__Method_DeleteScene, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.DeleteSceneRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.DeleteScene));
      serviceBinder.AddMethod(__Method_DisconnectUser, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.DisconnectUserRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.DisconnectUser));
      serviceBinder.AddMethod(__Method_GetRoomStatus, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.GenericRequest, global::Launcher.Protocol.RoomStatusResponse>(serviceImpl.GetRoomStatus));
      serviceBinder.AddMethod(__Method_GetTableStatus, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.GenericRequest, global::Launcher.Protocol.TableStatusResponse>(serviceImpl.GetTableStatus));
      serviceBinder.AddMethod(__Method_GetUserStatus, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.UserStatusRequest, global::Launcher.Protocol.UserStatusResponse>(serviceImpl.GetUserStatus));
      serviceBinder.AddMethod(__Method_GetUserRoomStatus, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.GenericRequest, global::Launcher.Protocol.UserRoomStatusResponse>(serviceImpl.GetUserRoomStatus));
      serviceBinder.AddMethod(__Method_SetUserSpectatorStatus, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.UserSpectatorRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.SetUserSpectatorStatus));
      serviceBinder.AddMethod(__Method_ChangeRoomName, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.ChangeRoomNameRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.ChangeRoomName));
      serviceBinder.AddMethod(__Method_SetUserMutedStatus, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.UserMutedRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.SetUserMutedStatus));
      // Streaming methods must be wrapped in ServerStreamingServerMethod rather than
      // UnaryServerMethod, to match the ServerStreaming type declared on their descriptor.
      serviceBinder.AddMethod(__Method_GetRoomStatusStream, serviceImpl == null ? null : new grpc::ServerStreamingServerMethod<global::Launcher.Protocol.RoomStatusStreamRequest, global::Launcher.Protocol.RoomStatusResponse>(serviceImpl.GetRoomStatusStream));
      serviceBinder.AddMethod(__Method_CloseRoomStatusStream, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.RoomStatusStreamRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.CloseRoomStatusStream));
      // The same streaming wrapper is required for the user-room stream.
      serviceBinder.AddMethod(__Method_GetUserRoomStatusStream, serviceImpl == null ? null : new grpc::ServerStreamingServerMethod<global::Launcher.Protocol.RoomStatusStreamRequest, global::Launcher.Protocol.UserRoomStatusResponse>(serviceImpl.GetUserRoomStatusStream));
      serviceBinder.AddMethod(__Method_CloseUserRoomStatusStream, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.RoomStatusStreamRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.CloseUserRoomStatusStream));
      serviceBinder.AddMethod(__Method_SetUserPrivileges, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.SetUserPrivilegesRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.SetUserPrivileges));
      serviceBinder.AddMethod(__Method_GetUserPrivileges, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.UserStatusRequest, global::Launcher.Protocol.UserPrivilegesStatusResponse>(serviceImpl.GetUserPrivileges));
      serviceBinder.AddMethod(__Method_SetRoomPrivileges, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.SetRoomPrivilegesRequest, global::Launcher.Protocol.GenericResponse>(serviceImpl.SetRoomPrivileges));
      serviceBinder.AddMethod(__Method_GetRoomPrivileges, serviceImpl == null ? null : new grpc::UnaryServerMethod<global::Launcher.Protocol.GenericRequest, global::Launcher.Protocol.RoomPrivilegesStatusResponse>(serviceImpl.GetRoomPrivileges));
    }

  }
}
#endregion
