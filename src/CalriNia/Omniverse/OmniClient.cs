/*
 * Wraps the native Omniverse client library in a managed object that starts the library, registers
 * long-lived callbacks, and exposes file operations as tasks. The constructor pins delegates and
 * GC handles, then registers them with the native side. Each async operation converts its URLs to
 * UTF-8 buffers, starts a native request with a per-call task source reached through a GC handle,
 * and awaits that task. The task is completed from the native callbacks in NativeCallbacks.
 * Dispose clears the log callback, unregisters the other callbacks, clears the message-box
 * callback and frees the shared handles; a guard flag makes repeated calls do nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Omniverse.Interop;
using UnityEngine;
using static Omniverse.Interop.omni;



#nullable enable
namespace CalriNia.Omniverse
{
    /// <summary>
    /// A C# wrapper for omniclient
    /// </summary>
    public sealed partial class OmniClient : IDisposable
    {
        #region Fields

        /// <summary>
        /// Settable and never null after construction, since it starts as an empty instance.
        /// </summary>
        public Credentials Credentials { get; set; } = new Credentials();
        /// <summary>
        /// CopyAsync adds entries keyed by the source URL string; nothing in this class reads them.
        /// </summary>
        internal Dictionary<string, IProgress<int>> UrlToProgressMap { get; set; } = new(); // URL of a file that is being copied to a progress meter

        /// <summary>
        /// Boxes the caller's connection-status delegate together with the sync context, so one
        /// pointer carries both to the native side.
        /// </summary>
        private GCHandle _connectionStatusCallbackCsHandle;
        private GCHandle _authMessageBoxCallbackHandle;
        /// <summary>
        /// Every native callback delegate is kept in a field so the garbage collector cannot
        /// collect it while the native library still holds the function pointer made from it.
        /// </summary>
        private readonly OmniClientLogCallback _logCallback;
        private readonly OmniClientConnectionStatusCallback _connectionStatusCallback;
        /// <summary>
        /// The ids returned by the register calls are kept only so Dispose can unregister the same
        /// callbacks.
        /// </summary>
        private readonly uint _connectionStatusCbHandle;
        private readonly OmniClientGetServerInfoCallback _serverInfoCallback;
        private readonly OmniClientCopyCallback _copyCallback;
        private readonly OmniClientMoveCallback _moveCallback;
        private readonly OmniClientListCallback _listCallback;
        private readonly OmniClientDeleteCallback _deleteCallback;
        private readonly OmniClientUndeleteCallback _undeleteCallback;
        private readonly OmniClientCreateFolderCallback _createFolderCallback;
        private readonly OmniClientListSubscribeCallback _listSubscribeCallback;
        private readonly OmniClientStatCallback _statCallback;
        private readonly OmniClientStatSubscribeCallback _statSubscribeCallback;
        private readonly OmniClientAuthCallback _authCallback;
        private readonly uint _authCbHandle;
        private readonly OmniClientAuthenticationMessageBoxCallback _authMessageBoxCallback;
        private readonly OmniClientFileStatusCallback _fileStatusCallback;
        private readonly uint _fileStatusCbHandle;
        /// <summary>
        /// Handle to this instance, passed as user data to the auth and file-status callbacks.
        /// </summary>
        private GCHandle _thisHandle;
        /// <summary>
        /// May be null; it is stored and paired with the user callbacks.
        /// </summary>
        private readonly SynchronizationContext? _unitySyncContext;
        #endregion

        public unsafe OmniClient(LogLevel logLevel, ConnectionStatusCallback cb,
                    SynchronizationContext? syncContext, AuthMessageBoxCallback? messageBoxCb = null)
        {
            // Method groups are turned into delegates once here, so the same delegate objects live
            // as long as this client.
            _logCallback = NativeCallbacks.Log;
            _connectionStatusCallback = NativeCallbacks.ConnectionStatus;
            _serverInfoCallback = NativeCallbacks.ServerInfo;
            _copyCallback = NativeCallbacks.Copy;
            _moveCallback = NativeCallbacks.Move;
            _listCallback = NativeCallbacks.List;
            _listSubscribeCallback = NativeCallbacks.ListSubscribe;
            _statCallback = NativeCallbacks.Stat;
            _statSubscribeCallback = NativeCallbacks.StatSubscribe;
            _authCallback = NativeCallbacks.Auth;
            _authMessageBoxCallback = NativeCallbacks.AuthMessageBox;
            _fileStatusCallback = NativeCallbacks.FileStatus;
            _deleteCallback = NativeCallbacks.Delete;
            _undeleteCallback = NativeCallbacks.Undelete;
            _createFolderCallback = NativeCallbacks.CreateFolder;

            // All handles are allocated before initialization, because their pointers are handed
            // to the native registration calls below.
            _thisHandle = GCHandle.Alloc(this);
            _unitySyncContext = syncContext;
            _connectionStatusCallbackCsHandle = GCHandle.Alloc((cb, _unitySyncContext));
            _authMessageBoxCallbackHandle = GCHandle.Alloc((messageBoxCb, _unitySyncContext));

            // use recommended InteropServices.Marshal functions to avoid nasty GC issue
            ClientSetLogCallback(Marshal.GetFunctionPointerForDelegate(_logCallback));
            ulong version = 563091687342080ul;
            // A positive result means initialization succeeded; any other value throws, and at
            // that point only the log callback has been installed.
            if (ClientInitialize(version) > 0)
            {
                // The managed LogLevel is cast straight to the native enum, so both must share
                // numeric values.
                ClientSetLogLevel((OmniClientLogLevel)logLevel);
                var connectionStatusCbPointer = Marshal.GetFunctionPointerForDelegate(_connectionStatusCallback);
                // The connection-status callback receives the tuple handle as user data rather
                // than this instance.
                _connectionStatusCbHandle = ClientRegisterConnectionStatusCallback(
                    (void*)GCHandle.ToIntPtr(_connectionStatusCallbackCsHandle), connectionStatusCbPointer);

                var authMessageBoxCbPointer = Marshal.GetFunctionPointerForDelegate(_authMessageBoxCallback);
                // No id comes back for the message-box callback; Dispose clears it by passing a
                // null user data and a zero function pointer instead.
                ClientSetAuthenticationMessageBoxCallback(
                    (void*)GCHandle.ToIntPtr(_authMessageBoxCallbackHandle), authMessageBoxCbPointer);

                var authCbPointer = Marshal.GetFunctionPointerForDelegate(_authCallback);
                // Auth and file-status callbacks both get the handle to this instance as user
                // data.
                _authCbHandle = ClientRegisterAuthCallback((void*)GCHandle.ToIntPtr(_thisHandle), authCbPointer);

                var fileStatusCbPointer = Marshal.GetFunctionPointerForDelegate(_fileStatusCallback);
                _fileStatusCbHandle = ClientRegisterFileStatusCallback((void*)GCHandle.ToIntPtr(_thisHandle), fileStatusCbPointer);
            }
            else
            {
                throw new Exception($"Failed to initialize omniclient version {version}");
            }
        }

        public unsafe string GetVersion()
        {
            var versionStringPointer = ClientGetVersionString();
            // The returned native pointer is decoded as UTF-8 into a new managed string.
            return Marshal.PtrToStringUTF8(new IntPtr(versionStringPointer));
        }

        public unsafe void SetProductInfo(string name, string version, string extra)
        {
            // Each string is copied to an unmanaged, null-terminated UTF-8 buffer that exists only
            // for the duration of the native call below.
            var namePtr = Marshal.StringToCoTaskMemUTF8(name);
            var versionPtr = Marshal.StringToCoTaskMemUTF8(version);
            var extraPtr = Marshal.StringToCoTaskMemUTF8(extra);
            ClientSetProductInfo((sbyte*)namePtr, (sbyte*)versionPtr, (sbyte*)extraPtr);
            // The buffers are released right after the call returns, so the native side must not
            // keep these pointers.
            Marshal.FreeCoTaskMem(namePtr);
            Marshal.FreeCoTaskMem(versionPtr);
            Marshal.FreeCoTaskMem(extraPtr);
        }

        public unsafe void Reconnect(string serverUrl)
        {
            // The URL buffer lives only for the duration of the reconnect call.
            var serverUrlPtr = Marshal.StringToCoTaskMemUTF8(serverUrl);
            ClientReconnect((sbyte*)serverUrlPtr);
            Marshal.FreeCoTaskMem(serverUrlPtr);
        }

        public unsafe void SignOut(string serverUrl)
        {
            // The URL buffer lives only for the duration of the sign-out call.
            var serverUrlPtr = Marshal.StringToCoTaskMemUTF8(serverUrl);
            ClientSignOut((sbyte*)serverUrlPtr);
            Marshal.FreeCoTaskMem(serverUrlPtr);
        }

        public async Task<ServerInfo> GetServerInfoAsync(string url)
        {
            var urlPtr = Marshal.StringToCoTaskMemUTF8(url);
            var functionPtr = Marshal.GetFunctionPointerForDelegate(_serverInfoCallback);
            // RunContinuationsAsynchronously keeps code that awaits this task from running inline
            // on the native callback thread when the task completes.
            var tcs = new TaskCompletionSource<ServerInfo>(TaskCreationOptions.RunContinuationsAsynchronously);
            // The handle's pointer is passed as the request's user data, giving the completion
            // callback a way back to this task source.
            GCHandle gcHandle = GCHandle.Alloc(tcs);
            ulong requestResult;
            unsafe
            {
                requestResult = ClientGetServerInfo((sbyte*)urlPtr, (void*)GCHandle.ToIntPtr(gcHandle), functionPtr);
            }
            // The URL is freed once the request has been issued, whether or not it was accepted.
            Marshal.FreeCoTaskMem(urlPtr);
            // A request id of 0 means the request was not started, so the task is faulted at once
            // and the await below rethrows the exception.
            if (requestResult == 0)
            {
                tcs.SetException(new Exception("Invalid request id returned; are you connected to a server?"));
            }
            // ConfigureAwait(false) lets the rest of this method run on any thread instead of
            // returning to the captured context.
            return await tcs.Task.ConfigureAwait(false);
        }

        public async Task<Result> CopyAsync(string srcUrl, string destUrl, IProgress<int>? progress = null,
                            CancellationToken token = default,
                            CopyBehavior copyBehavior = CopyBehavior.ErrorIfExists)
        {
            // Follows the same request pattern as GetServerInfoAsync, with two URL buffers and an
            // optional progress reporter and cancellation.
            var srcUrlPtr = Marshal.StringToCoTaskMemUTF8(srcUrl);
            var destUrlPtr = Marshal.StringToCoTaskMemUTF8(destUrl);
            var functionPtr = Marshal.GetFunctionPointerForDelegate(_copyCallback);
            var tcs = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            GCHandle gcHandle = GCHandle.Alloc(tcs);
            ulong requestResult;
            unsafe
            {
                // The copy behavior enum is cast directly to the native enum, so their values must
                // line up.
                requestResult = ClientCopy((sbyte*)srcUrlPtr, (sbyte*)destUrlPtr, (void*)GCHandle.ToIntPtr(gcHandle), functionPtr,
                                    (OmniClientCopyBehavior)copyBehavior, null);
            }
            Marshal.FreeCoTaskMem(srcUrlPtr);
            Marshal.FreeCoTaskMem(destUrlPtr);
            if (requestResult == 0)
            {
                tcs.SetException(new Exception("ClientCopy returned invalid request id"));
            }
            if (progress is not null)
            {
                // TryAdd keeps any existing entry, so if a copy of the same source URL is already
                // registered, the new reporter is not stored.
                UrlToProgressMap.TryAdd(srcUrl, progress);
            }
            // A default token cannot be canceled, so no registration is made for it.
            if (token.CanBeCanceled)
            {
                CancellationTokenRegistration registration = default;
                registration = token.Register((state) =>
                {
                    var (registration, requestResult) = ((CancellationTokenRegistration, ulong))state!;
                    // Cancellation stops the native request by its id, then uses TrySetCanceled so
                    // it has no effect if the callback already completed the task.
                    ClientStop(requestResult);
                    tcs.TrySetCanceled(registration.Token);
                    registration.Dispose();
                }, (registration, requestResult));
            }
            return await tcs.Task.ConfigureAwait(false);
        }


        public async Task<MoveResult> MoveAsync(string srcUrl, string dstUrl, CancellationToken token = default)
        {
            // Same pattern as CopyAsync, minus progress, with the copy behavior fixed at
            // error-if-exists.
            var srcUrlPtr = Marshal.StringToCoTaskMemUTF8(srcUrl);
            var dstUrlPtr = Marshal.StringToCoTaskMemUTF8(dstUrl);
            var functionPtr = Marshal.GetFunctionPointerForDelegate(_moveCallback);
            var tcs = new TaskCompletionSource<MoveResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            GCHandle gcHandle = GCHandle.Alloc(tcs);
            ulong requestResult;
            unsafe
            {
                requestResult = ClientMove((sbyte*)srcUrlPtr, (sbyte*)dstUrlPtr, (void*)GCHandle.ToIntPtr(gcHandle), functionPtr,
                                            OmniClientCopyBehavior.eOmniClientCopy_ErrorIfExists, null);
            }
            Marshal.FreeCoTaskMem(srcUrlPtr);
            Marshal.FreeCoTaskMem(dstUrlPtr);
            if (requestResult == 0)
            {
                tcs.SetException(new Exception("ClientMove returned invalid request id"));
            }
            if (token.CanBeCanceled)
            {
                CancellationTokenRegistration registration = default;
                registration = token.Register((state) =>
                {
                    var (registration, requestResult) = ((CancellationTokenRegistration, ulong))state!;
                    ClientStop(requestResult);
                    tcs.TrySetCanceled(registration.Token);
                    registration.Dispose();
                }, (registration, requestResult));
            }
            return await tcs.Task.ConfigureAwait(false);
        }

        public async Task<ListResult> ListAsync(string url)
        {
            // Same request pattern with a single URL and no cancellation; the list callback is
            // expected to complete the task.
            var urlPtr = Marshal.StringToCoTaskMemUTF8(url);
            var functionPtr = Marshal.GetFunctionPointerForDelegate(_listCallback);
            var tcs = new TaskCompletionSource<ListResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            GCHandle gcHandle = GCHandle.Alloc(tcs);
            ulong requestResult;
            unsafe
            {
                requestResult = ClientList((sbyte*)urlPtr, (void*)GCHandle.ToIntPtr(gcHandle), functionPtr);
            }
            Marshal.FreeCoTaskMem(urlPtr);
            if (requestResult == 0)
            {
                tcs.SetException(new Exception("ClientList returned invalid request id"));
            }
            return await tcs.Task.ConfigureAwait(false);
        }

        public async Task<StatResult> StatAsync(string url)
        {
            // Same single-URL request pattern, completed through the stat callback.
            var urlPtr = Marshal.StringToCoTaskMemUTF8(url);
            var functionPtr = Marshal.GetFunctionPointerForDelegate(_statCallback);
            var tcs = new TaskCompletionSource<StatResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            GCHandle gcHandle = GCHandle.Alloc(tcs);
            ulong requestResult;
            unsafe
            {
                requestResult = ClientStat((sbyte*)urlPtr, (void*)GCHandle.ToIntPtr(gcHandle), functionPtr);
            }
            Marshal.FreeCoTaskMem(urlPtr);
            if (requestResult == 0)
            {
                tcs.SetException(new Exception("ClientStat returned invalid request id"));
            }
            return await tcs.Task.ConfigureAwait(false);
        }

        public async Task<Result> DeleteAsync(string url)
        {
            // Same single-URL request pattern, completed through the delete callback.
            var urlPtr = Marshal.StringToCoTaskMemUTF8(url);
            var functionPtr = Marshal.GetFunctionPointerForDelegate(_deleteCallback);
            var tcs = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            GCHandle gcHandle = GCHandle.Alloc(tcs);
            ulong requestResult;
            unsafe
            {
                requestResult = ClientDelete((sbyte*)urlPtr, (void*)GCHandle.ToIntPtr(gcHandle), functionPtr);
            }
            Marshal.FreeCoTaskMem(urlPtr);
            if (requestResult == 0)
            {
                tcs.SetException(new Exception("ClientDelete returned invalid request id"));
            }
            return await tcs.Task.ConfigureAwait(false);
        }

        public async Task<Result> UndeleteAsync(string url)
        {
            // Same single-URL request pattern, completed through the undelete callback.
            var urlPtr = Marshal.StringToCoTaskMemUTF8(url);
            var functionPtr = Marshal.GetFunctionPointerForDelegate(_undeleteCallback);
            var tcs = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            GCHandle gcHandle = GCHandle.Alloc(tcs);
            ulong requestResult;
            unsafe
            {
                requestResult = ClientUndelete((sbyte*)urlPtr, (void*)GCHandle.ToIntPtr(gcHandle), functionPtr);
            }
            Marshal.FreeCoTaskMem(urlPtr);
            if (requestResult == 0)
            {
                tcs.SetException(new Exception("ClientDelete returned invalid request id"));
            }
            return await tcs.Task.ConfigureAwait(false);
        }


        public async Task<Result> CreateFolderAsync(string url)
        {
            var urlPtr = Marshal.StringToCoTaskMemUTF8(url);
            // Same single-URL request pattern, completed through the create-folder callback.
            var functionPtr = Marshal.GetFunctionPointerForDelegate(_createFolderCallback);
            var tcs = new TaskCompletionSource<Result>(TaskCreationOptions.RunContinuationsAsynchronously);
            GCHandle gcHandle = GCHandle.Alloc(tcs);
            ulong requestResult;
            unsafe
            {
                requestResult = ClientCreateFolder((sbyte*)urlPtr, (void*)GCHandle.ToIntPtr(gcHandle), functionPtr);
            }
            Marshal.FreeCoTaskMem(urlPtr);
            if (requestResult == 0)
            {
                tcs.SetException(new Exception("ClientCreateFolder returned invalid request id"));
            }
            return await tcs.Task.ConfigureAwait(false);
        }

        private unsafe void StatSubscribe(string url)
        {
            var urlPtr = Marshal.StringToCoTaskMemUTF8(url);
            // Two function pointers are passed: the regular stat callback and the subscribe
            // callback.
            var functionCallbackPtr = Marshal.GetFunctionPointerForDelegate(_statCallback);
            var functionPtr = Marshal.GetFunctionPointerForDelegate(_statSubscribeCallback);

            // User data is null here, so neither callback receives a task source or this instance;
            // a zero id is only logged through Unity, not thrown.
            if (ClientStatSubscribe((sbyte*)urlPtr, null, functionCallbackPtr, functionPtr) == 0)
            {
                Debug.LogError("ClientStatSubscribe returned invalid request id");
            }
            Marshal.FreeCoTaskMem(urlPtr);
        }

        private unsafe void ListSubscribe(string url)
        {
            var urlPtr = Marshal.StringToCoTaskMemUTF8(url);
            // Mirrors StatSubscribe, passing the list callback and the list-subscribe callback
            // with null user data.
            var functionCallbackPtr = Marshal.GetFunctionPointerForDelegate(_listCallback);
            var functionPtr = Marshal.GetFunctionPointerForDelegate(_listSubscribeCallback);

            if (ClientListSubscribe((sbyte*)urlPtr, null, functionCallbackPtr, functionPtr) == 0)
            {
                Debug.LogError("ClientListSubscribe returned invalid request id");
            }
            Marshal.FreeCoTaskMem(urlPtr);
        }

        #region IDisposable

        /// <summary>
        /// Set once cleanup has run, so a later Dispose or finalizer call skips it; freeing an
        /// already-freed GCHandle would throw InvalidOperationException.
        /// </summary>
        private bool disposedValue;

        public void Dispose()
        {
            Dispose(true);
            // After an explicit dispose the finalizer has nothing left to do, so it is suppressed.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // The log callback is cleared first, since it was set before initialization and
                // has no registration id.
                ClientSetLogCallback(IntPtr.Zero);
                // The three registered callbacks are removed, and the message-box callback is
                // cleared, before the handles they were given are freed below.
                ClientUnregisterCallback(_connectionStatusCbHandle);
                ClientUnregisterCallback(_authCbHandle);
                ClientUnregisterCallback(_fileStatusCbHandle);
                unsafe
                {
                    ClientSetAuthenticationMessageBoxCallback(null, IntPtr.Zero);
                }
                // The handles are freed only after the native side has stopped getting their
                // pointers.
                _thisHandle.Free();
                _connectionStatusCallbackCsHandle.Free();
                _authMessageBoxCallbackHandle.Free();
                disposedValue = true;
            }
        }

        ~OmniClient()
        {
            // Runs the same cleanup as Dispose, guarded by the same flag.
            Dispose(false);
        }
        #endregion
    }
}
#nullable restore
