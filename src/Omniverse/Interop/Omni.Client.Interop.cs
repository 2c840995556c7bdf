using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Omniverse.Interop;
using UnityEngine;

#pragma warning disable CA1707 // Identifiers should not contain underscores

namespace Omniverse.Interop
{
#pragma warning disable CS1591 // Missing XML comment for publicly visible type or member
    /// <summary>
    /// Because of Conditional("DEBUG"), uses of this attribute are kept in metadata only when DEBUG
    /// is defined. It records the C type behind a field, parameter or return value and does not
    /// change marshalling.
    /// </summary>
    [Conditional("DEBUG")]
    [AttributeUsage(AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter | AttributeTargets.ReturnValue, AllowMultiple = false, Inherited = true)]
    internal sealed class NativeTypeNameAttribute : Attribute
    {
        private readonly string _name;

        public NativeTypeNameAttribute(string name)
        {
            _name = name;
        }

        public string Name => _name;
    }

    /// <summary>
    /// The bit values follow the native header. The public AccessFlags takes its numbers from here,
    /// so changing a value here changes it there as well.
    /// </summary>
    [Flags]
    internal enum OmniClientAccessFlags
    {
        fOmniClientAccess_Read = 1,
        fOmniClientAccess_Write = 2,
        fOmniClientAccess_Admin = 4,
        /// <summary>
        /// 7 is 1 | 2 | 4, that is Read, Write and Admin together.
        /// </summary>
        fOmniClientAccess_Full = 7
    }

    /// <summary>
    /// There is one bit per flag, from 1 up to 1024. The native list entry carries them in a 32-bit
    /// unsigned field.
    /// </summary>
    [Flags]
    internal enum OmniClientItemFlags
    {
        fOmniClientItem_ReadableFile = 1,
        fOmniClientItem_WriteableFile = 2,
        fOmniClientItem_CanHaveChildren = 4,
        fOmniClientItem_DoesNotHaveChildren = 8,
        fOmniClientItem_IsMount = 16,
        fOmniClientItem_IsInsideMount = 32,
        fOmniClientItem_CanLiveUpdate = 64,
        fOmniClientItem_IsOmniObject = 128,
        fOmniClientItem_IsChannel = 256,
        fOmniClientItem_IsCheckpointed = 512,
        fOmniClientItem_IsDeleted = 1024
    }

    /// <summary>
    /// Severity rises from Debug (0) to Error (4). The public LogLevel copies these numbers.
    /// </summary>
    internal enum OmniClientLogLevel
    {
        eOmniClientLogLevel_Debug = 0,
        eOmniClientLogLevel_Verbose = 1,
        eOmniClientLogLevel_Info = 2,
        eOmniClientLogLevel_Warning = 3,
        eOmniClientLogLevel_Error = 4,
        /// <summary>
        /// A Count_ member holds the number of real values in its enum and is not a value in its
        /// own right. The public enums leave these members out.
        /// </summary>
        Count_eOmniClientLogLevel = 5
    }

    /// <summary>
    /// The public ConnectionStatus takes its numbers from here, so values 0 to 11 must stay aligned
    /// with the native header.
    /// </summary>
    internal enum OmniClientConnectionStatus
    {
        eOmniClientConnectionStatus_Connecting = 0,
        eOmniClientConnectionStatus_Connected = 1,
        eOmniClientConnectionStatus_ConnectError = 2,
        eOmniClientConnectionStatus_Disconnected = 3,
        eOmniClientConnectionStatus_SignedOut = 4,
        eOmniClientConnectionStatus_NoUsername = 5,
        eOmniClientConnectionStatus_AuthAbort = 6,
        eOmniClientConnectionStatus_AuthCancelled = 7,
        eOmniClientConnectionStatus_AuthError = 8,
        eOmniClientConnectionStatus_AuthFailed = 9,
        eOmniClientConnectionStatus_ServerIncompatible = 10,
        eOmniClientConnectionStatus_InvalidHost = 11,
        Count_eOmniClientConnectionStatus = 12
    }

    /// <summary>
    /// These values describe what changed for a subscribed list or stat entry.
    /// </summary>
    internal enum OmniClientListEvent
    {
        eOmniClientListEvent_Unknown = 0,
        eOmniClientListEvent_Created = 1,
        eOmniClientListEvent_Updated = 2,
        eOmniClientListEvent_Deleted = 3,
        eOmniClientListEvent_Metadata = 4,
        eOmniClientListEvent_Locked = 5,
        eOmniClientListEvent_Unlocked = 6,
        eOmniClientListEvent_Obliterated = 7,
        Count_eOmniClientListEvent = 8
    }

    internal enum OmniClientListIncludeOption
    {
        eOmniClientListIncludeOption_DefaultNotDeleted = 0,
        eOmniClientListIncludeOption_IncludeDeleted = 1,
        eOmniClientListIncludeOption_OnlyDeleted = 2
    }

    /// <summary>
    /// Success codes are 0 to 2 and errors start at 3. The public Result and its IsError/IsOk range
    /// checks depend on this split.
    /// </summary>
    internal enum OmniClientResult
    {
        eOmniClientResult_Ok = 0,
        eOmniClientResult_OkLatest = 1,
        eOmniClientResult_OkNotYetFound = 2,
        /// <summary>
        /// This is the first error value, and IsError compares against it.
        /// </summary>
        eOmniClientResult_Error = 3,
        eOmniClientResult_ErrorConnection = 4,
        eOmniClientResult_ErrorNotSupported = 5,
        eOmniClientResult_ErrorAccessDenied = 6,
        eOmniClientResult_ErrorNotFound = 7,
        eOmniClientResult_ErrorBadVersion = 8,
        eOmniClientResult_ErrorAlreadyExists = 9,
        eOmniClientResult_ErrorSourceIsDest = 10,
        eOmniClientResult_ErrorAccessLost = 11,
        eOmniClientResult_ErrorLocked = 12,
        eOmniClientResult_ErrorBadRequest = 13,
        eOmniClientResult_FolderNotEmpty = 14,
        /// <summary>
        /// 15 is a count, not a result. Cast to Result, it would fall in the error range because it
        /// is above 3.
        /// </summary>
        Count_eOmniClientResult = 15
    }

    internal enum OmniClientFileStatus
    {
        eOmniClientFileStatus_Reading = 0,
        eOmniClientFileStatus_Writing = 1,
        eOmniClientFileStatus_Copying = 2,
        eOmniClientFileStatus_Moving = 3,
        eOmniClientFileStatus_Deleting = 4,
        eOmniClientFileStatus_Obliterating = 5,
        eOmniClientFileStatus_LiveUpdateSending = 6,
        eOmniClientFileStatus_LiveUpdateReceived = 7,
        eOmniClientFileStatus_Listing = 8,
        eOmniClientFileStatus_Stating = 9,
        Count_eOmniClientFileStatus = 10
    }

    /// <summary>
    /// Enabled is 0, so a zero-initialized status reads as Enabled.
    /// </summary>
    internal enum OmniClientCacheBypassStatus
    {
        eOmniClientCacheBypassStatus_Enabled = 0,
        eOmniClientCacheBypassStatus_Disabled = 1,
        Count_eOmniClientCacheBypassStatus = 2
    }

    /// <summary>
    /// ErrorIfExists is 0, so a zero value selects it.
    /// </summary>
    internal enum OmniClientCopyBehavior
    {
        eOmniClientCopy_ErrorIfExists = 0,
        eOmniClientCopy_Overwrite = 1
    }

    internal enum OmniClientLiveUpdateType
    {
        eOmniClientLiveUpdateType_Remote = 0,
        eOmniClientLiveUpdateType_Local = 1,
        eOmniClientLiveUpdateType_More = 2,
        Count_eOmniClientLiveUpdateType = 3
    }

    internal enum OmniClientChannelEvent
    {
        eOmniClientChannelEvent_Error = 0,
        eOmniClientChannelEvent_Message = 1,
        eOmniClientChannelEvent_Hello = 2,
        eOmniClientChannelEvent_Join = 3,
        eOmniClientChannelEvent_Left = 4,
        eOmniClientChannelEvent_Deleted = 5,
        Count_eOmniClientChannelEvent = 6
    }

    /// <summary>Defines a callback that notifies of logging operations. It is invoked everytime a logging operation invoked by the library.</summary>
    /// <param name="threadName">Represents the name of the thread executing the logging operation.</param>
    /// <param name="component">Represents the name of the processing component logging event.</param>
    /// <param name="level">Represents the logging level filter.</param>
    /// <param name="message">Represents the logging message.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method IS thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS re-entrant, the system guarantees sequential access to this callback.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientLogCallback(sbyte* threadName, sbyte* component, OmniClientLogLevel level, sbyte* message);

    /// <summary>Defines a callback that is invoked to notify observers of connection status changes.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientConnect() function.</param>
    /// <param name="url">Represents the string containing the server portion of the Nucleus URL that was passed to omniClientConnect().</param>
    /// <param name="status">Represents the new connection status.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientConnectionStatusCallback(void* userData, sbyte* url, OmniClientConnectionStatus status);

    /// <summary>Defines a callback that is invoked to display the authentication message box when requested.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientSetAuthenticationMessageBoxCallback() function.</param>
    /// <param name="show">Represents a flag indicating if the callback implementation should perform its operation.</param>
    /// <param name="server">Represents the server that is requesting the authentication message box to be displayed (this data is provided in case your application supports multiple servers).</param>
    /// <param name="authHandle">Represents the authentication resource authHandle. Once the request has completed this authentication handle must be released via the omniClientRelease() function.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientAuthenticationMessageBoxCallback(void* userData, [NativeTypeName("bool")] bool show, sbyte* server, uint authHandle);

    /// <summary>Defines a callback that is invoked to request authentication services via username and password.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientSetAuthCallback() function.</param>
    /// <param name="prefix">Represents the string containing the server portion of the Nucleus URL that was passed to omniClientConnect().</param>
    /// <param name="credentials">Represents the credential structure that should be populated by your application if user credentials are unavailable. Note that when using a username or password request the token field must be set to null.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate bool OmniClientAuthCallback(void* userData, sbyte* prefix, OmniClientCredentials* credentials);

    /// <summary>Defines a callback that is invoked to request authentication services using a device flow.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientSetAuthDeviceFlowCallback() function.</param>
    /// <param name="authHandle">Represents the authentication handle. The authentication handle may be used for the omniClientCancelAuthDeviceFlow() function cancel an in-flight authentication request.</param>
    /// <param name="params">Represents the parameters that are used to request authentication services using a device flow.</param>
    /// <returns>none</returns>
    /// <remarks>This callback is used to prompt the user for a username, password, or other access token. The callback is only needed when the device flow authentication is enabled in omniClientSetAuthenticationOptions(). If device flow is not enabled, the authCallback() will either be ignored or used for username/password authentication (if provided). By not setting the callback and keeping the option device flow option set to false the application will use the operating system's default authentication. Note that this callback won't be called until omniClientProcessEvents() is enabled to handle a background thread for processing asynchronous callbacks.</remarks>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientAuthDeviceFlowCallback(void* userData, [NativeTypeName("uint32_t")] uint authHandle, [NativeTypeName("const struct OmniClientAuthDeviceFlowParams *")] OmniClientAuthDeviceFlowParams* @params);

    /// <summary>Defines a callback that is invoked to write a file using content and a local file path.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientWriteFile() or omniClientWriteLocalFile() function.</param>
    /// <param name="result">Represents the result of the write operation.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientWriteFileCallback(void* userData, OmniClientResult result);

    /// <summary>Defines a callback that is invoked to write a file using content and a local file path and accept new version numbers in return.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientWriteFileEx() or omniClientWriteLocalFileEx() function.</param>
    /// <param name="result">Represents the result of the write operation.</param>
    /// <param name="info">Represents a pointer to the write file info. This value will be NULL if the result is not OK.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientWriteFileExCallback(void* userData, OmniClientResult result, OmniClientWriteFileExInfo* info);

    /// <summary>Defines a callback that is invoked to read a file when using content (in-memory) mode.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientReadFile() function.</param>
    /// <param name="result">Represents the result of the read operation.</param>
    /// <param name="version">Represents the version of the file or null if not supported (version is only supported for Omniverse server paths).</param>
    /// <param name="content">Represents the content of the read operation. This value will be null when an error occurred during the read operation.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientReadFileCallback(void* userData, OmniClientResult result, sbyte* version, OmniClientContent* content);

    /// <summary>Defines a callback that is invoked to refresh the authentication token.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientRefreshAuthToken() function.</param>
    /// <param name="result">Represents the result of the auth token refresh operation.</param>
    /// <param name="authToken">Represents the authentication token.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientRefreshAuthTokenCallback(void* userData, OmniClientResult result, sbyte* authToken);

    /// <summary>Defines a callback that is invoked to list files on a server.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientList() function.</param>
    /// <param name="result">Represents the result of the list operation.</param>
    /// <param name="numEntries">Represents the number of directory entries returned in the entries buffer or zero if there are no entries.</param>
    /// <param name="entries">Represents the buffer containing the directory entries for the specific entry.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientListCallback(void* userData, OmniClientResult result, uint numEntries, [NativeTypeName("struct OmniClientListEntry *")] OmniClientListEntry* entries);

    /// <summary>Defines a callback that is invoked to list files and directories as well as changes to those files and directories (via the subscribe function).</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientListSubscribe() function.</param>
    /// <param name="result">Represents the result of the list operation.</param>
    /// <param name="listEvent">Represents the event type of the list operation.</param>
    /// <param name="entry">Represents the directory entry for the specific entry. Be aware that this entry may be null for certain event types.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientListSubscribeCallback(void* userData, OmniClientResult result, OmniClientListEvent listEvent, OmniClientListEntry* entry);

    /// <summary>Defines a callback that is invoked to list checkpoints corresponding to a specific omniverse file.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientListCheckpoints() function.</param>
    /// <param name="result">Represents the result of the list operation.</param>
    /// <param name="numEntries">Represents the number of directory entries returned in the entries buffer or zero if there are no entries.</param>
    /// <param name="entries">Represents the buffer containing the directory entries for the specific entry.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientListCheckpointsCallback(void* userData, OmniClientResult result, uint numEntries, [NativeTypeName("struct OmniClientListEntry *")] OmniClientListEntry* entries);

    /// <summary>Defines a callback that is invoked to resolve a file on a server using Omniverse Resolution rules.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientResolve() function.</param>
    /// <param name="result">Represents the result of the resolve operation.</param>
    /// <param name="entry">Represents the directory entry for the specific entry.</param>
    /// <param name="url">Represents the URL of the resolved result.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientResolveCallback(void* userData, OmniClientResult result, OmniClientListEntry* entry, sbyte* url);

    /// <summary>Defines a callback that is invoked to resolve a file on a server using Omniverse Resolution rules for the resolution and subscribe for any updates (new files found in the search paths).</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientResolveSubscribe() function.</param>
    /// <param name="result">Represents the result of the resolve operation.</param>
    /// <param name="listEvent">Represents the event type of the list operation.</param>
    /// <param name="entry">Represents the directory entry for the specific entry. Be aware that this entry may be null for certain event types.</param>
    /// <param name="url">Represents the URL of the resolved result.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientResolveSubscribeCallback(void* userData, OmniClientResult result, OmniClientListEvent listEvent, OmniClientListEntry* entry, sbyte* url);

    /// <summary>Defines a callback that is invoked to copy an Omniverse file, directory, or directory structure.</summary>
    /// <param name="userData">Represents the user data that was provided to call the omniClientCopy() function.</param>
    /// <param name="result">Represents the result of the copy operation.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientCopyCallback(void* userData, OmniClientResult result);

    /// <summary>Defines a callback that is invoked to move a remote Omniverse file, directory, or directory structure to another remote Omniverse server.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientMove() function.</param>
    /// <param name="result">Represents the result of the move or copy command.</param>
    /// <param name="copied">Represents the status of the move or copy operation. If this value is true the file, directory, or directory structure was copied due to it being on a different Omniverse cluster. Otherwise, if the operation was performed on a single cluster the copied flag will be false.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientMoveCallback(void* userData, OmniClientResult result, bool copied);

    /// <summary>Defines a callback that is invoked to delete an Omniverse file, directory, or directory structure.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientDelete() function.</param>
    /// <param name="result">Represents the result of the delete command.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientDeleteCallback(void* userData, OmniClientResult result);
    
    /// <summary>
    /// File status callback to be implemented by application. The callback will be invoked to notify
    /// the application of the file operation status of any operation taking longer than 500 milliseconds.
    /// </summary>
    /// <param name="userData">userData is the same opaque pointer provided to omniClientRegisterFileStatusCallback().</param>
    /// <param name="url">url containing the file being used in the status callback.</param>
    /// <param name="status">The file status operation on the file.</param>
    /// <param name="percentage">percentage value representing the completion percentage of the operation of the file (not currently used).</param>
    /// <returns>None</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientFileStatusCallback(void* userData, sbyte* url, OmniClientFileStatus status, int percentage);

    /// <summary>Defines a callback that is invoked to notify of changes to the cache bypass status.</summary>
    /// <param name="userData">Represents the user data that was provided when registering the callback.</param>
    /// <param name="status">Represents the new cache bypass status.</param>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientCacheBypassStatusCallback(void* userData, OmniClientCacheBypassStatus status);

    /// <summary>Defines a callback that is invoked to obliterate an Omniverse file, directory, or directory structure.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientObliterate() function.</param>
    /// <param name="result">Represents the result of the obliterate command.</param>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientObliterateCallback(void* userData, OmniClientResult result);

    /// <summary>Retrieves the path on the local file system of the data associated with an Omniverse textual object.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientGetLocalFile() function. This data may be null.</param>
    /// <param name="result">Represents the result of the get local file command.</param>
    /// <param name="localFilePath">Represents the local file path on the file system. This value may be null if the it is not present on the local system (not a specification based Omniverse file). The local file path will be retained until the LIVE handle is released via the omniClientLiveRelease() function.</param>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientGetLocalFileCallback(void* userData, OmniClientResult result, sbyte* localFilePath);

    /// <summary>
    /// Field order and types must match the C struct exactly, because these structs are read and
    /// written through pointers shared with the library. C# structs use sequential layout by
    /// default. On 64-bit this struct is 24 bytes: three 8-byte fields.
    /// </summary>
    internal unsafe struct OmniClientContent
    {
        public void* buffer;
        /// <summary>
        /// size is pointer-sized and unsigned, so on 64-bit it can exceed int.MaxValue. AsSpan
        /// throws in that case.
        /// </summary>
        public nuint size;
        /// <summary>
        /// free is kept as nint so that it stays pointer-sized and the struct size matches the
        /// native one.
        /// </summary>
        public nint free;
    }

    /// <summary>
    /// On 64-bit the four string pointers take 32 bytes and the five flag bytes follow, giving 37
    /// bytes padded to 40.
    /// </summary>
    internal unsafe struct OmniClientServerInfo
    {
        public sbyte* version;
        public sbyte* username;
        public sbyte* authToken;

        /// <summary>Represents the connectionId.</summary>
        public sbyte* connectionId;
        /// <summary>
        /// The flags are bytes so each takes exactly one byte, keeping the native size and offsets.
        /// </summary>
        public byte cacheEnabled;
        public byte omniObjectsEnabled;
        public byte checkpointsEnabled;
        public byte atomicCheckpoints;
        public byte undeleteEnabled;
    }

    /// <summary>
    /// Field order and widths mirror the native entry, and the managed ListEntry constructor reads
    /// each field. On 64-bit, access and flags share one 8-byte slot after relativePath, so size
    /// starts at offset 16 and the whole struct is 104 bytes.
    /// </summary>
    internal unsafe struct OmniClientListEntry
    {
        /// <summary>Represents the relative path of the file name.</summary>
        public sbyte* relativePath;
        /// <summary>
        /// These are raw bitmasks using the OmniClientAccessFlags and OmniClientItemFlags bit
        /// values.
        /// </summary>
        public uint access;
        public uint flags;
        /// <summary>
        /// The size and the three time fields are unsigned 64-bit and are passed through unchanged.
        /// </summary>
        public ulong size;
        public ulong modifiedTimeNs;
        public ulong createdTimeNs;
        public sbyte* modifiedBy;
        public sbyte* createdBy;
        public sbyte* version;
        public sbyte* hash;
        public sbyte* comment;
        public ulong deletedTimeNs;
        public sbyte* deletedBy;

        /// <summary>Represents the lockedBy string that identifies if the file is locked and by who.</summary>
        public sbyte* lockedBy;
    }

    /// <summary>
    /// On 64-bit the seven pointers take 56 bytes and isRaw adds one more, so the struct pads to
    /// 64.
    /// </summary>
    internal unsafe struct OmniClientUrl
    {
        public sbyte* scheme;
        public sbyte* user;
        public sbyte* host;
        public sbyte* port;
        public sbyte* path;
        public sbyte* query;
        public sbyte* fragment;
        public byte isRaw;
    }

    /// <summary>
    /// On 64-bit this struct is a pointer plus a 64-bit value, 16 bytes with no padding.
    /// </summary>
    internal unsafe struct OmniClientBranchAndCheckpoint
    {
        public sbyte* branch;
        public ulong checkpoint;
    }

    /// <summary>
    /// The three Content fields are embedded by value, not by pointer. On 64-bit, abort sits at
    /// offset 0 and is padded to 8. token then occupies 8 to 32, username 32 to 56 and password 56
    /// to 80, for 80 bytes in all.
    /// </summary>
    internal unsafe struct OmniClientCredentials
    {
        public byte abort;
        public OmniClientContent token;
        public OmniClientContent username;
        public OmniClientContent password;
    }

    /// <summary>
    /// Three 32-bit unsigned fields make 12 bytes with no padding on any platform.
    /// </summary>
    internal unsafe struct OmniClientRetryBehavior
    {
        public uint maxMs;
        public uint baseMs;
        public uint jitterMs;
    }

    internal unsafe struct OmniClientBookmark
    {
        public sbyte* name;
        public sbyte* url;
    }

    /// <summary>
    /// On 64-bit the pointer is followed by a 32-bit access field and 4 bytes of padding, 16 bytes
    /// in all.
    /// </summary>
    internal unsafe struct OmniClientAclEntry
    {
        public sbyte* name;
        public uint access;
    }

    /// <summary>
    /// On 64-bit the three pointers take 24 bytes and expiration adds 4, padded to 32.
    /// </summary>
    internal unsafe struct OmniClientAuthDeviceFlowParams
    {
        public sbyte* server;
        public sbyte* url;
        public sbyte* code;
        public uint expiration;
    }

    /// <summary>
    /// Both fields are pointers to native strings, giving 16 bytes on 64-bit.
    /// </summary>
    internal unsafe struct OmniClientWriteFileExInfo
    {
        public sbyte* version;
        public sbyte* hash;
    } 


    /// <summary>Defines a callback type that is used when a user adds a new user into a group. The callback is invoked every operation invocation of omniClientAddUserToGroup() function call.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientAddUserToGroup() function.</param>
    /// <param name="result">Represents the result of the add operation.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method IS NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientAddUserToGroupCallback(void* userData, OmniClientResult result);

    /// <summary>Defines a callback that is invoked to set a cached value for an Omniverse file.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientKvCacheSet() function.</param>
    /// <param name="result">Represents the result of the set command.</param>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientKvCacheSetCallback(void* userData, OmniClientResult result);

    /// <summary>Defines a callback that is invoked to get the cached value from the cache of an Omniverse file.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientKvCacheGet() function.</param>
    /// <param name="result">Represents the result of the get command.</param>
    /// <param name="content">Represents the content of the file.</param>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientKvCacheGetCallback(void* userData, OmniClientResult result, OmniClientContent* content);

    /// <summary>Defines a callback that is invoked to get the stat of the cache of an Omniverse file.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientKvCacheStat() function.</param>
    /// <param name="result">Represents the result of the stat command.</param>
    /// <param name="exists">returns true if the file is in cache.</param>
    /// <param name="size">Represents the size of the file in bytes.</param>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientKvCacheStatCallback(void* userData, OmniClientResult result, bool exists, ulong size);

    /// <summary>Defines a callback that is invoked to create an Omniverse folder.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientCreateFolder() function.</param>
    /// <param name="result">Represents the result of the create folder command.</param>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientCreateFolderCallback(void* userData, OmniClientResult result);

    /// <summary>Defines a callback type that is used when a group is created. The callback is invoked every operation invocation of omniClientCreateGroup() function call.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientCreateGroup() function.</param>
    /// <param name="result">Represents the result of the create operation.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method IS NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientCreateGroupCallback(void* userData, OmniClientResult result);

    /// <summary>Defines a callback that is invoked to create Omniverse checkpoints.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientCreateCheckpoint() function.</param>
    /// <param name="result">Represents the result of the create checkpoint command.</param>
    /// <param name="checkpointQuery">Represents the checkpoint query for referencing the checkpoint if the create operation was successful. This value will be null when an error occurs.</param>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientCreateCheckpointCallback(void* userData, OmniClientResult result, sbyte* checkpointQuery);

    /// <summary>Defines a callback type that is invoked when it is required to get list of bookmarks . The callback is invoked every operation invocation of omniClientGetBookmarks() function call.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientGetBookmarks() function.</param>
    /// <param name="bookmarks">Represents vector of bookmarks. Size of the vector is equal to numBookmarks.</param>
    /// <param name="numBookmarks">Represents the number of bookmarks entries returned in the bookmarks buffer or zero if there are no entries.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method IS NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientBookmarkCallback(void* userData, [NativeTypeName("struct OmniClientBookmark *")] OmniClientBookmark* bookmarks, nuint numBookmarks);

    /// <summary>Defines a callback that is invoked to get the ACLs for the file or directory.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientGetAcls() function.</param>
    /// <param name="result">Represents the result of the get command.</param>
    /// <param name="numEntries">Represents the number of entries in the entries buffer.</param>
    /// <param name="entries">Represents the buffer containing the entries.</param>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientGetAclsCallback(void* userData, OmniClientResult result, uint numEntries, [NativeTypeName("struct OmniClientAclEntry *")] OmniClientAclEntry* entries);

    /// <summary>Defines a callback type that is invoked when it is required to get list users in a specific group. The callback is invoked every operation invocation of omniClientGetGroupUsers() function call.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientGetGroupUsers() function.</param>
    /// <param name="result">Represents the result of the get operation.</param>
    /// <param name="count">Represents the size of the users array.</param>
    /// <param name="users">Represents the array of user names. Size of array is the same as the count.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method IS NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientGetGroupUsersCallback(void* userData, OmniClientResult result, [NativeTypeName("uint64_t")] ulong count, [NativeTypeName("const char **")] sbyte** users);

    /// <summary>Defines a callback type that is invoked when it is required to get list of groups on a specific server. The callback is invoked every operation invocation of omniClientGetGroups() function call.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientGetGroups() function.</param>
    /// <param name="result">Represents the result of the get operation.</param>
    /// <param name="count">Represents the size of the groups array.</param>
    /// <param name="groups">Represents the array groups containing group names. Size of array is the same as  the count.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method IS NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientGetGroupsCallback(void* userData, OmniClientResult result, [NativeTypeName("uint64_t")] ulong count, [NativeTypeName("const char **")] sbyte** groups);

    /// <summary>Defines a callback that is invoked to get the omni-hub version.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientGetOmniHubVersion() function.</param>
    /// <param name="result">Represents the result of the version query.</param>
    /// <param name="version">Represents the version of the omni-hub.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientGetOmniHubVersionCallback(void* userData, OmniClientResult result, sbyte* version);

    /// <summary>Defines a callback that is invoked to obtain server information including version, server authentication token, etc.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientGetServerInfo() function.</param>
    /// <param name="result">Represents the result of the server query operation.</param>
    /// <param name="info">Represents the server information.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientGetServerInfoCallback(void* userData, OmniClientResult result, OmniClientServerInfo* info);

    /// <summary>Defines a callback type that is invoked when it is required to get list of users on a specific server. The callback is invoked every operation invocation of omniClientGetUsers() function call.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientGetUsers() function.</param>
    /// <param name="result">Represents the result of the get operation.</param>
    /// <param name="count">Represents the size of the users array.</param>
    /// <param name="users">Represents the array of user names. Size of array is the same as  the count.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method IS NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientGetUsersCallback(void* userData, OmniClientResult result, [NativeTypeName("uint64_t")] ulong count, [NativeTypeName("const char **")] sbyte** users);

    /// <summary>Defines a callback type that is invoked when it is required to get list of groups a specific user belongs to. The callback is invoked every operation invocation of omniClientGetUserGroups() function call.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientGetUserGroups() function.</param>
    /// <param name="result">Represents the result of the get operation.</param>
    /// <param name="count">Represents the size of the groups array.</param>
    /// <param name="groups">Represents the array groups containing group names. Size of array is the same as  the count.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method IS NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientGetUserGroupsCallback(void* userData, OmniClientResult result, [NativeTypeName("uint64_t")] ulong count, [NativeTypeName("const char **")] sbyte** groups);

    /// <summary>Defines a callback function for channel connections that notifies incoming messages and errors.</summary>
    /// <param name="userData">Represents the user data that will be passed in the callback.</param>
    /// <remarks>thread-safety: this method IS NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientJoinChannelCallback(void* userData, OmniClientResult result, OmniClientChannelEvent eventType, sbyte* from, OmniClientContent* content);

    /// <summary>Defines a callback that is invoked to create an Omniverse live branch.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientLiveCreate() function.</param>
    /// <param name="result">Represents the result of the branch command.</param>
    /// <param name="objectId">Represents the Omniverse object id.</param>
    /// <param name="sequenceNum">Represents the Omniverse live branch id.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method IS NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientLiveCreateCallback(void* userData, OmniClientResult result, [NativeTypeName("uint64_t")] ulong objectId, [NativeTypeName("uint64_t")] ulong sequenceNum);

    /// <summary>Defines a callback that is invoked to process all pending channel updates.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientLiveProcessUpdates() function.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method IS NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientLiveProcessUpdatesCallback(void* userData);

    /// <summary>Defines a callback that is invoked when an update to a channel URL has been queued by the processing thread.</summary>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method IS thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal delegate void OmniClientLiveQueuedCallback();

    /// <summary>Defines a callback that is invoked when an update to a channel URL has been queued by the processing thread.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientRegisterLiveQueuedCallback() function.</param>
    /// <param name="url">Represents a pointer to the OmniClientUrl structure.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method IS thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientLiveQueuedCallback2(void* userData, OmniClientUrl* url, OmniClientLiveUpdateType updateType, [NativeTypeName("uint64_t")] ulong sequenceNum, [NativeTypeName("uint64_t")] ulong serverTime);

    /// <summary>Defines a callback that is invoked to read a file when using content (in-memory) mode.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientLiveRead() function.</param>
    /// <param name="result">Represents the result of the read operation.</param>
    /// <param name="objectId">Represents the object id is an omniClientReadFile() is used to read the content based on the onmiClientLiveRead function object id.</param>
    /// <param name="sequenceNum">Represents the sequence number used for the read operation.</param>
    /// <param name="content">Represents the content of the read operation. This value will be null when an error occurred during the read operation.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method IS NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientLiveReadCallback(void* userData, OmniClientResult result, [NativeTypeName("uint64_t")] ulong objectId, [NativeTypeName("uint64_t")] ulong sequenceNum, OmniClientContent* content);

    /// <summary>Defines a callback that is invoked to write a file using content and a local file path.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientLiveWrite() function.</param>
    /// <param name="result">Represents the result of the write operation.</param>
    /// <param name="sequenceNum">Represents the sequence number from the write operation is valid when a live write was issued, this value must be saved for processing callbacks on the live write.</param>
    /// <param name="requestId">Represents the specific request Id for the given request.</param>
    /// <remarks>thread-safety: this method IS NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientLiveUpdateCallback(void* userData, OmniClientResult result, [NativeTypeName("uint64_t")] ulong sequenceNum, [NativeTypeName("uint64_t")] ulong requestId);

    /// <summary>Defines a callback that is invoked to lock the file on the Omniverse server.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientLock() function.</param>
    /// <param name="result">Represents the result of the lock command.</param>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientLockCallback(void* userData, OmniClientResult result);

    /// <summary>Defines a callback that is invoked to unlock the file on the Omniverse server.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientUnlock() function.</param>
    /// <param name="result">Represents the result of the unlock command.</param>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientUnlockCallback(void* userData, OmniClientResult result);

    /// <summary>Defines a callback that is invoked to undelete an Omniverse file, directory, or directory structure.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientUndelete() function.</param>
    /// <param name="result">Represents the result of the undelete command.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientUndeleteCallback(void* userData, OmniClientResult result);

    /// <summary>Defines a callback that is invoked to send a message on a channel for an Omniverse file.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientSendMessage() function.</param>
    /// <param name="result">Represents the result of the send command.</param>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientSendMessageCallback(void* userData, OmniClientResult result);

    /// <summary>Defines a callback that is invoked to set the ACLs for the file or directory.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientSetAcls() function.</param>
    /// <param name="result">Represents the result of the set command.</param>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientSetAclsCallback(void* userData, OmniClientResult result);

    /// <summary>Defines a callback that is invoked to retrieve status of an Omniverse file.</summary>
    /// <param name="userData">Represents the user data that was provided to omniClientStat() function.</param>
    /// <param name="result">Represents the result of the stat operation.</param>
    /// <param name="entry">Represents the directory entry for the specific entry.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientStatCallback(void* userData, OmniClientResult result, OmniClientListEntry* entry);

    /// <summary>Defines a callback that is invoked to retrieve the status of one or more files as well as updates to the file status resources URLs provided when using omniClientStatSubscribe().</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientStatSubscribe() function.</param>
    /// <param name="result">Represents the result of the server query operation.</param>
    /// <param name="entry">Represents the OmniClientListEntry structure information.</param>
    /// <param name="listEvent">Represents whether or not the stat has changed or is invalid.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientStatSubscribeCallback(void* userData, OmniClientResult result, OmniClientListEvent listEvent, OmniClientListEntry* entry);

    /// <summary>Defines a callback that is invoked to remove a group.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientRemoveGroup() callback.</param>
    /// <param name="result">Represents the result of the remove operation.</param>
    /// <param name="changeCount">Represents the number of changes that occurred as there are records that reference the group being removed.  The server with automatically purge all files referring to the group.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientRemoveGroupCallback(void* userData, OmniClientResult result, [NativeTypeName("uint64_t")] ulong changeCount);

    /// <summary>Defines a callback type that is invoked when a user is removed from a specific group. The callback is invoked every operation invocation of omniClientRemoveUserFromGroup() function call.</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientRemoveUserFromGroup() function.</param>
    /// <param name="result">Represents the result of the remove operation.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method IS NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method IS NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientRemoveUserFromGroupCallback(void* userData, OmniClientResult result);

    /// <summary>Defines a callback that is invoked to rename a group</summary>
    /// <param name="userData">Represents the user data that was provided to the omniClientRenameGroup() function.</param>
    /// <param name="result">Represents the result of the rename operation.</param>
    /// <returns>none</returns>
    /// <remarks>thread-safety: this method is NOT thread-safe.</remarks>
    /// <remarks>re-entrancy: this method is NOT re-entrant.</remarks>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    internal unsafe delegate void OmniClientRenameGroupCallback(void* userData, OmniClientResult result);
#pragma warning restore CS1591 // Missing XML comment for publicly visible type or member
}
