/*
 * Managed counterparts of the native client types. Each enum member is assigned its native value,
 * so converting in either direction is a plain numeric cast with no lookup table. Result codes are
 * split at Error: every code numbered below it is a success and every code from it upward is a
 * failure, and IsOk and IsError depend on that ordering. ListEntry copies a native list entry into
 * managed properties, while ServerInfo, ListResult and StatResult pair a Result with the data it
 * came with. The two delegates are managed forms of the connection status and authentication
 * message box callbacks, taking strings in place of pointers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using Omniverse.Interop;

namespace CalriNia.Omniverse
{
    public static class Extensions
    {
        /// <summary>
        /// Relies on the native numbering, where Ok, OkLatest and OkNotYetFound are 0 to 2 and
        /// Error is 3. For example, ErrorNotFound is 7, and 7 &gt;= 3 returns true. FolderNotEmpty
        /// is 14, so it also counts as an error even though its name has no Error prefix.
        /// </summary>
        public static bool IsError(this Result result)
        {
            return (int)result >= (int)Result.Error;
        }

        /// <summary>
        /// This is the exact complement of IsError. OkNotYetFound is 2, which is below 3, so it
        /// counts as success even though nothing was found yet.
        /// </summary>
        public static bool IsOk(this Result result)
        {
            return (int)result < (int)Result.Error;
        }
    }

    public class Credentials
    {
        public string UserName { get; set; }
        public string Password { get; set; }
    }

    public class ServerInfo
    {
        public Result Result { get; set; }
        public string Version { get; set; }
        public string UserName { get; set; }

        public string ConnectionId { get; set; }
        public bool CacheEnabled { get; set; }
        public bool OmniObjectsEnabled { get; set; }
        public bool CheckpointsEnabled { get; set; }
        public bool AtomicCheckpoints { get; set; }
        public bool UndeleteEnabled { get; set; }

        public override string ToString()
        {
            // Only a successful result prints every field. Any failure prints just the result
            // name, so ErrorConnection yields the single word ErrorConnection.
            if (Result.IsOk())
            {
                var sb = new StringBuilder();

                sb.AppendLine($"Result: {Result}");
                sb.AppendLine($"{nameof(Version)}: {Version}");
                sb.AppendLine($"{nameof(UserName)}: {UserName}");
                sb.AppendLine($"{nameof(ConnectionId)}: {ConnectionId}");
                sb.AppendLine($"{nameof(CacheEnabled)}: {CacheEnabled}");
                sb.AppendLine($"{nameof(OmniObjectsEnabled)}: {OmniObjectsEnabled}");
                sb.AppendLine($"{nameof(CheckpointsEnabled)}: {CheckpointsEnabled}");
                sb.AppendLine($"{nameof(AtomicCheckpoints)}: {AtomicCheckpoints}");
                sb.AppendLine($"{nameof(UndeleteEnabled)}: {UndeleteEnabled}");

                return sb.ToString();
            }
            return Result.ToString();
        }
    }

    /// <summary>
    /// Pairs the status of a list operation with the converted entries.
    /// </summary>
    public class ListResult
    {
        public Result Result { get; set; }
        public List<ListEntry> Entries { get; set; }
    }

    /// <summary>
    /// Pairs the status of a stat operation with the single converted entry.
    /// </summary>
    public class StatResult
    {
        public Result Result { get; set; }
        public ListEntry Entry { get; set; }
    }

    /// <summary>
    /// Members take the native values 0 to 11. The native Count member is left out, so casting that
    /// value from native code produces an unnamed value.
    /// </summary>
    public enum ConnectionStatus
    {
        Connecting = (int)OmniClientConnectionStatus.eOmniClientConnectionStatus_Connecting,
        Connected = (int)OmniClientConnectionStatus.eOmniClientConnectionStatus_Connected,
        ConnectError = (int)OmniClientConnectionStatus.eOmniClientConnectionStatus_ConnectError,
        Disconnected = (int)OmniClientConnectionStatus.eOmniClientConnectionStatus_Disconnected,
        SignedOut = (int)OmniClientConnectionStatus.eOmniClientConnectionStatus_SignedOut,
        NoUsername = (int)OmniClientConnectionStatus.eOmniClientConnectionStatus_NoUsername,
        AuthAbort = (int)OmniClientConnectionStatus.eOmniClientConnectionStatus_AuthAbort,
        AuthCancelled = (int)OmniClientConnectionStatus.eOmniClientConnectionStatus_AuthCancelled,
        AuthError = (int)OmniClientConnectionStatus.eOmniClientConnectionStatus_AuthError,
        AuthFailed = (int)OmniClientConnectionStatus.eOmniClientConnectionStatus_AuthFailed,
        ServerIncompatible = (int)OmniClientConnectionStatus.eOmniClientConnectionStatus_ServerIncompatible,
        InvalidHost = (int)OmniClientConnectionStatus.eOmniClientConnectionStatus_InvalidHost,
    }

    /// <summary>
    /// Declared from most to least severe, but the values come from native code, where Debug is 0
    /// and Error is 4. Numeric comparisons therefore rank Debug lowest and Error highest.
    /// </summary>
    public enum LogLevel
    {
        Error = (int)OmniClientLogLevel.eOmniClientLogLevel_Error,
        Warning = (int)OmniClientLogLevel.eOmniClientLogLevel_Warning,
        Info = (int)OmniClientLogLevel.eOmniClientLogLevel_Info,
        Verbose = (int)OmniClientLogLevel.eOmniClientLogLevel_Verbose,
        Debug = (int)OmniClientLogLevel.eOmniClientLogLevel_Debug
    }

    /// <summary>
    /// Values 0 to 14 follow the native enum, and the native Count member is omitted. Adding or
    /// reordering members here breaks the threshold that IsOk and IsError use.
    /// </summary>
    public enum Result
    {
        Ok = (int)OmniClientResult.eOmniClientResult_Ok,
        OkLatest = (int)OmniClientResult.eOmniClientResult_OkLatest,
        OkNotYetFound = (int)OmniClientResult.eOmniClientResult_OkNotYetFound,

        Error = (int)OmniClientResult.eOmniClientResult_Error,
        ErrorConnection = (int)OmniClientResult.eOmniClientResult_ErrorConnection,
        ErrorNotSupported = (int)OmniClientResult.eOmniClientResult_ErrorNotSupported,
        ErrorAccessDenied = (int)OmniClientResult.eOmniClientResult_ErrorAccessDenied,
        ErrorNotFound = (int)OmniClientResult.eOmniClientResult_ErrorNotFound,
        ErrorBadVersion = (int)OmniClientResult.eOmniClientResult_ErrorBadVersion,
        ErrorAlreadyExists = (int)OmniClientResult.eOmniClientResult_ErrorAlreadyExists,
        ErrorSourceIsDest = (int)OmniClientResult.eOmniClientResult_ErrorSourceIsDest,
        ErrorAccessLost = (int)OmniClientResult.eOmniClientResult_ErrorAccessLost,
        ErrorLocked = (int)OmniClientResult.eOmniClientResult_ErrorLocked,
        ErrorBadRequest = (int)OmniClientResult.eOmniClientResult_ErrorBadRequest,
        FolderNotEmpty = (int)OmniClientResult.eOmniClientResult_FolderNotEmpty
    }

    /// <summary>
    /// Read, Write and Admin are single bits 1, 2 and 4, and Full is 7, the union of all three.
    /// HasFlag(Full) needs all three bits set. ToString prints 7 as Full and 3 as Read, Write.
    /// </summary>
    [Flags]
    public enum AccessFlags
    {
        Read = (int)OmniClientAccessFlags.fOmniClientAccess_Read,
        Write = (int)OmniClientAccessFlags.fOmniClientAccess_Write,
        Admin = (int)OmniClientAccessFlags.fOmniClientAccess_Admin,
        Full = (int)OmniClientAccessFlags.fOmniClientAccess_Full
    }

    /// <summary>
    /// Each member is a single bit from 1 up to 1024. CanHaveChildren (4) and DoesNotHaveChildren
    /// (8) are separate bits, so an entry can have neither set or both set.
    /// </summary>
    [Flags]
    public enum ItemFlags
    {
        ReadableFile = (int)OmniClientItemFlags.fOmniClientItem_ReadableFile,
        WriteableFile = (int)OmniClientItemFlags.fOmniClientItem_WriteableFile,
        CanHaveChildren = (int)OmniClientItemFlags.fOmniClientItem_CanHaveChildren,
        DoesNotHaveChildren = (int)OmniClientItemFlags.fOmniClientItem_DoesNotHaveChildren,
        IsMount = (int)OmniClientItemFlags.fOmniClientItem_IsMount,
        IsInsideMount = (int)OmniClientItemFlags.fOmniClientItem_IsInsideMount,
        CanLiveUpdate = (int)OmniClientItemFlags.fOmniClientItem_CanLiveUpdate,
        IsOmniObject = (int)OmniClientItemFlags.fOmniClientItem_IsOmniObject,
        IsChannel = (int)OmniClientItemFlags.fOmniClientItem_IsChannel,
        IsCheckpointed = (int)OmniClientItemFlags.fOmniClientItem_IsCheckpointed,
        IsDeleted = (int)OmniClientItemFlags.fOmniClientItem_IsDeleted
    }

    /// <summary>
    /// Values 0 and 1 match the native copy behaviour, so a cast passes them straight through.
    /// </summary>
    public enum CopyBehavior
    {
        ErrorIfExists = (int)OmniClientCopyBehavior.eOmniClientCopy_ErrorIfExists,
        Overwrite = (int)OmniClientCopyBehavior.eOmniClientCopy_Overwrite
    }

    /// <summary>
    /// Holds the outcome of a move. copied carries the native move callback's flag alongside the
    /// result code.
    /// </summary>
    public struct MoveResult
    {
        public Result result;
        public bool copied;
    }

    public class ListEntry
    {
        public string RelativePath { get; set; }
        public AccessFlags AccessFlags { get; set; }
        public ItemFlags ItemFlags { get; set; }
        public ulong Size { get; set; }
        public ulong ModifiedTimeNs { get; set; }
        public ulong CreatedTimeNs { get; set; }
        public string ModifiedBy { get; set; }
        public string CreatedBy { get; set; }
        public string Version { get; set; }
        public string Hash { get; set; }
        public string Comment { get; set; }
        public ulong DeletedTimeNs { get; set; }
        public string DeletedBy { get; set; }
        public string LockedBy { get; set; }

        /// <summary>
        /// Every native string pointer is turned into a managed string right away, so the finished
        /// object keeps no native pointers. A null pointer becomes a null property, because
        /// Marshal.PtrToStringUTF8 returns null for IntPtr.Zero.
        /// </summary>
        internal unsafe ListEntry(OmniClientListEntry entry)
        {
            RelativePath = Marshal.PtrToStringUTF8(new IntPtr(entry.relativePath));
            // The uint access and flags fields are cast directly to the enums. Any bits without a
            // name are kept and show up as numbers in ToString.
            AccessFlags = (AccessFlags)entry.access;
            ItemFlags = (ItemFlags)entry.flags;
            Size = entry.size;
            ModifiedTimeNs = entry.modifiedTimeNs;
            CreatedTimeNs = entry.createdTimeNs;
            ModifiedBy = Marshal.PtrToStringUTF8(new IntPtr(entry.modifiedBy));
            CreatedBy = Marshal.PtrToStringUTF8(new IntPtr(entry.createdBy));
            Version = Marshal.PtrToStringUTF8(new IntPtr(entry.version));
            Hash = Marshal.PtrToStringUTF8(new IntPtr(entry.hash));
            Comment = Marshal.PtrToStringUTF8(new IntPtr(entry.comment));
            DeletedTimeNs = entry.deletedTimeNs;
            DeletedBy = Marshal.PtrToStringUTF8(new IntPtr(entry.deletedBy));
            LockedBy = Marshal.PtrToStringUTF8(new IntPtr(entry.lockedBy));
        }

        /// <summary>
        /// Prints one line per property. Null strings print as nothing after the colon.
        /// </summary>
        public override string ToString()
        {
            var sb = new StringBuilder();

            sb.AppendLine($"{nameof(RelativePath)}: {RelativePath}");
            sb.AppendLine($"{nameof(AccessFlags)}: {AccessFlags}");
            sb.AppendLine($"{nameof(ItemFlags)}: {ItemFlags}");
            sb.AppendLine($"{nameof(Size)}: {Size}");
            sb.AppendLine($"{nameof(ModifiedTimeNs)}: {ModifiedTimeNs}");
            sb.AppendLine($"{nameof(CreatedTimeNs)}: {CreatedTimeNs}");
            sb.AppendLine($"{nameof(ModifiedBy)}: {ModifiedBy}");
            sb.AppendLine($"{nameof(CreatedBy)}: {CreatedBy}");
            sb.AppendLine($"{nameof(Version)}: {Version}");
            sb.AppendLine($"{nameof(Hash)}: {Hash}");
            sb.AppendLine($"{nameof(Comment)}: {Comment}");
            sb.AppendLine($"{nameof(DeletedTimeNs)}: {DeletedTimeNs}");
            sb.AppendLine($"{nameof(DeletedBy)}: {DeletedBy}");
            sb.AppendLine($"{nameof(LockedBy)}: {LockedBy}");

            return sb.ToString();
        }
    }

    /// <summary>
    /// Managed form of the native connection status callback: the url arrives as a string and the
    /// status as the mapped enum, and no userData pointer is passed.
    /// </summary>
    public delegate void ConnectionStatusCallback(string url, ConnectionStatus status);
    /// <summary>
    /// Managed form of the native authentication message box callback. The server arrives as a
    /// string, and the native userData and authHandle parameters are not part of this signature.
    /// </summary>
    public delegate void AuthMessageBoxCallback(bool show, string server);
}
