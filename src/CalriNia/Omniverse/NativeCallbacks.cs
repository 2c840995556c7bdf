/*
 * Static entry points that the native Omniverse client library calls back into, each recovering
 * managed state from the GCHandle passed as userData. The one-shot operation callbacks (Stat,
 * List, Copy, Move, Delete, Undelete, CreateFolder, ServerInfo) treat the handle target as a
 * TaskCompletionSource. They complete it with the converted native result and then free the
 * handle, so each request needs its own handle. AuthMessageBox and ConnectionStatus read a
 * delegate and SynchronizationContext pair and post the delegate to that context instead of
 * running it on the native caller's thread. These two callbacks leave their handle allocated.
 * Exceptions are caught and logged through Unity's Debug, or stored on the task, so they do not
 * unwind into native code.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using AOT;
using Omniverse.Interop;
using UnityEngine;

namespace CalriNia.Omniverse
{
    /// <summary>
    /// Every member is a static method marked MonoPInvokeCallback so that ahead-of-time builds can
    /// expose it as a native function pointer, and per-call state can only arrive through the
    /// userData pointer.
    /// </summary>
    internal static class NativeCallbacks
    {
        [MonoPInvokeCallback(typeof(OmniClientAuthenticationMessageBoxCallback))]
        internal static unsafe void AuthMessageBox(void* userData, bool show, sbyte* server, uint authHandle)
        {
            try
            {
                // The handle is not freed here, so the same userData keeps resolving for any
                // further calls the native side makes with it.
                var handle = GCHandle.FromIntPtr(new IntPtr(userData));
                // The tuple cast throws InvalidCastException if the handle holds anything else,
                // and the catch below logs that.
                var (cb, context) = ((AuthMessageBoxCallback, SynchronizationContext))handle.Target;
                // The server name is converted to a managed string now, because the posted lambda
                // runs later and must not read the native pointer.
                var serverStr = Marshal.PtrToStringUTF8(new IntPtr(server));

                // Post queues the work and returns at once, so the native call finishes before cb
                // runs on the captured context, and a null cb is skipped by the null-conditional
                // call.
                context.Post(_ =>
                {
                    cb?.Invoke(show, serverStr);
                }, null);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        /// <summary>
        /// Returns true once both credential pointers have been filled in, and returns false when
        /// any step throws.
        /// </summary>
        [MonoPInvokeCallback(typeof(OmniClientAuthCallback))]
        internal static unsafe bool Auth(void* userData, sbyte* prefix, OmniClientCredentials* credentials)
        {
            try
            {
                var target = GCHandle.FromIntPtr(new IntPtr(userData)).Target;
                var client = (OmniClient)target;
                var url = Marshal.PtrToStringUTF8(new IntPtr(prefix));

                // A trailing NUL is appended so the native side gets C strings, for example "ab"
                // becomes the 3 bytes 61 62 00, and a null UserName still yields the single byte
                // 00.
                var ub = System.Text.Encoding.UTF8.GetBytes(client.Credentials.UserName + '\0');
                var pb = System.Text.Encoding.UTF8.GetBytes(client.Credentials.Password + '\0');

                // The buffers come from omni.ClientAllocContent rather than from the managed
                // arrays, because the pointers are stored in the native struct and must outlive
                // this call, which managed arrays moved or collected by the GC would not.
                var userNameOmniPtr = omni.ClientAllocContent(new UIntPtr((uint)ub.Length));
                var passwordOmniPtr = omni.ClientAllocContent(new UIntPtr((uint)pb.Length));

                // Each destination was allocated with exactly the source length, so the span copy
                // cannot overrun.
                ub.AsSpan().CopyTo(userNameOmniPtr.AsSpan());
                pb.AsSpan().CopyTo(passwordOmniPtr.AsSpan());

                credentials->username = userNameOmniPtr;
                credentials->password = passwordOmniPtr;

                return true;
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
                return false;
            }
        }

        [MonoPInvokeCallback(typeof(OmniClientListSubscribeCallback))]
        internal static unsafe void ListSubscribe(void* userData, OmniClientResult result, OmniClientListEvent listEvent, OmniClientListEntry* entry)
        {
            try
            {
                // Only the result and event values are written to the Unity console.
                Debug.Log($"{nameof(ListSubscribe)} called with result {result}, event {listEvent}");
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        [MonoPInvokeCallback(typeof(OmniClientStatCallback))]
        internal static unsafe void Stat(void* userData, OmniClientResult result, OmniClientListEntry* entry)
        {
            // The task source and handle are declared outside try so that the catch and finally
            // blocks can reach them.
            TaskCompletionSource<StatResult> tcs = null;
            var gch = new GCHandle();
            try
            {
                gch = GCHandle.FromIntPtr(new IntPtr(userData));
                tcs = (TaskCompletionSource<StatResult>)gch.Target;
                // A null entry leaves Entry at its default, and otherwise the struct is
                // dereferenced and passed by value into ListEntry.
                tcs.SetResult(new StatResult { Result = (Result)result, Entry = entry != null ? new ListEntry(*entry) : default });
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            finally
            {
                // Freeing here means this handle is valid for exactly one Stat callback, and a
                // second call with the same userData would find it released.
                gch.Free();
            }
        }

        [MonoPInvokeCallback(typeof(OmniClientStatSubscribeCallback))]
        internal static unsafe void StatSubscribe(void* userData, OmniClientResult result, OmniClientListEvent listEvent, OmniClientListEntry* entry)
        {
            try
            {
                Debug.Log($"{nameof(StatSubscribe)} called with result {result}, event {listEvent}");
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        [MonoPInvokeCallback(typeof(OmniClientListCallback))]
        internal static unsafe void List(void* userData, OmniClientResult result, uint numEntries, OmniClientListEntry* entries)
        {
            TaskCompletionSource<ListResult> tcs = null;
            var gch = new GCHandle();
            try
            {
                gch = GCHandle.FromIntPtr(new IntPtr(userData));
                tcs = (TaskCompletionSource<ListResult>)gch.Target;

                // The list holds managed ListEntry copies, so it stays usable after the native
                // entries array goes away.
                var nativeEntries = new System.Collections.Generic.List<ListEntry>();

                // The entries pointer is indexed numEntries times, so a count of 0 produces an
                // empty list without reading the pointer.
                for (uint i = 0; i < numEntries; i++)
                {
                    nativeEntries.Add(new ListEntry(entries[i]));
                }

                tcs.SetResult(new ListResult { Result = (Result)result, Entries = nativeEntries });
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            finally
            {
                // As in Stat, the handle is released after the task is completed, and this is the
                // single expected completion for the request.
                gch.Free();
            }
        }

        [MonoPInvokeCallback(typeof(OmniClientCopyCallback))]
        internal static unsafe void Copy(void* userData, OmniClientResult result)
        {
            var gch = new GCHandle();
            TaskCompletionSource<Result> tcs = null;

            try
            {
                gch = GCHandle.FromIntPtr(new IntPtr(userData));
                tcs = (TaskCompletionSource<Result>)gch.Target;
                // The native result code is cast directly to the managed Result enum by numeric
                // value.
                tcs.SetResult((Result)result);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            finally
            {
                gch.Free();
            }
        }

        [MonoPInvokeCallback(typeof(OmniClientMoveCallback))]
        internal static unsafe void Move(void* userData, OmniClientResult result, bool copied)
        {
            var gch = new GCHandle();
            TaskCompletionSource<MoveResult> tcs = null;

            try
            {
                gch = GCHandle.FromIntPtr(new IntPtr(userData));
                tcs = (TaskCompletionSource<MoveResult>)gch.Target;
                // The copied flag from the native side is passed through unchanged next to the
                // result.
                tcs.SetResult(new MoveResult { result = (Result)result, copied = copied });
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            finally
            {
                gch.Free();
            }
        }

        [MonoPInvokeCallback(typeof(OmniClientDeleteCallback))]
        internal static unsafe void Delete(void* userData, OmniClientResult result)
        {
            var gch = new GCHandle();
            TaskCompletionSource<Result> tcs = null;

            try
            {
                gch = GCHandle.FromIntPtr(new IntPtr(userData));
                tcs = (TaskCompletionSource<Result>)gch.Target;
                // Same completion pattern as Copy, and the awaiting code receives only the result
                // code.
                tcs.SetResult((Result)result);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            finally
            {
                gch.Free();
            }
        }

        [MonoPInvokeCallback(typeof(OmniClientUndeleteCallback))]
        internal static unsafe void Undelete(void* userData, OmniClientResult result)
        {
            var gch = new GCHandle();
            TaskCompletionSource<Result> tcs = null;

            try
            {
                gch = GCHandle.FromIntPtr(new IntPtr(userData));
                tcs = (TaskCompletionSource<Result>)gch.Target;
                // Same completion pattern as Delete, mapping the native result code onto Result.
                tcs.SetResult((Result)result);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            finally
            {
                gch.Free();
            }
        }

        [MonoPInvokeCallback(typeof(OmniClientCreateFolderCallback))]
        internal static unsafe void CreateFolder(void* userData, OmniClientResult result)
        {
            var gch = new GCHandle();
            TaskCompletionSource<Result> tcs = null;
            try
            {
                gch = GCHandle.FromIntPtr(new IntPtr(userData));
                tcs = (TaskCompletionSource<Result>)gch.Target;
                // Same completion pattern as Copy, and the handle is freed in finally after
                // completion.
                tcs.SetResult((Result)result);
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            finally
            {
                gch.Free();
            }
        }

        [MonoPInvokeCallback(typeof(OmniClientLogCallback))]
        internal static unsafe void Log(sbyte* threadName, sbyte* component, OmniClientLogLevel level, sbyte* message)
        {
            try
            {
                var componentStr = Marshal.PtrToStringUTF8(new IntPtr(component));
                var messageStr = Marshal.PtrToStringUTF8(new IntPtr(message));
                var threadNameStr = Marshal.PtrToStringUTF8(new IntPtr(threadName));

                // With component "net", thread "main" and message "hi", the line reads "net(main):
                // hi".
                var fullMessage = $"{componentStr}({threadNameStr}): {messageStr}";

                // Levels not listed in the switch match no case and are not logged.
                switch (level)
                {
                    case OmniClientLogLevel.eOmniClientLogLevel_Debug:
                    case OmniClientLogLevel.eOmniClientLogLevel_Verbose:
                    case OmniClientLogLevel.eOmniClientLogLevel_Info:
                        Debug.Log(fullMessage);
                        break;
                    case OmniClientLogLevel.eOmniClientLogLevel_Warning:
                        Debug.LogWarning(fullMessage);
                        break;
                    case OmniClientLogLevel.eOmniClientLogLevel_Error:
                        Debug.LogError(fullMessage);
                        break;
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        [MonoPInvokeCallback(typeof(OmniClientConnectionStatusCallback))]
        internal static unsafe void ConnectionStatus(void* userData, sbyte* url, OmniClientConnectionStatus status)
        {
            try
            {
                // The handle target must be a delegate and context tuple, and as in AuthMessageBox
                // the handle stays allocated after this call.
                var (csCallback, context) = ((ConnectionStatusCallback, SynchronizationContext))GCHandle.FromIntPtr(new IntPtr(userData)).Target;
                var urlString = Marshal.PtrToStringUTF8(new IntPtr(url));

                // The URL string was converted beforehand, so the lambda captures only managed
                // values.
                context.Post(_ =>
                {
                    csCallback.Invoke(urlString, (ConnectionStatus)status);
                }, null);
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }

        [MonoPInvokeCallback(typeof(OmniClientGetServerInfoCallback))]
        internal static unsafe void ServerInfo(void* userData, OmniClientResult result, OmniClientServerInfo* info)
        {
            TaskCompletionSource<ServerInfo> tcs = null;
            var gch = new GCHandle();

            try
            {
                gch = GCHandle.FromIntPtr(new IntPtr(userData));
                // Unlike the other completion callbacks, this uses as, so a target of the wrong
                // type yields null rather than a cast exception.
                tcs = gch.Target as TaskCompletionSource<ServerInfo>;

                // A null info pointer gives a ServerInfo that carries only Result, with every
                // other field left at its default.
                if ((IntPtr)info != default)
                {
                    var version = Marshal.PtrToStringUTF8(new IntPtr(info->version));
                    var userName = Marshal.PtrToStringUTF8(new IntPtr(info->username));
                    var connectionId = Marshal.PtrToStringUTF8(new IntPtr(info->connectionId));

                    var serverInfo = new ServerInfo
                    {
                        Result = (Result)result,
                        Version = version,
                        UserName = userName,
                        ConnectionId = connectionId,
                        CacheEnabled = info->cacheEnabled > 0,
                        OmniObjectsEnabled = info->omniObjectsEnabled > 0,
                        CheckpointsEnabled = info->checkpointsEnabled > 0,
                        AtomicCheckpoints = info->atomicCheckpoints > 0,
                        UndeleteEnabled = info->undeleteEnabled > 0,
                    };

                    tcs.SetResult(serverInfo);
                }
                else
                {
                    tcs.SetResult(new ServerInfo { Result = (Result)result });
                }
            }
            catch (Exception ex)
            {
                tcs.SetException(ex);
            }
            finally
            {
                // IsAllocated guards Free, so a handle that was never obtained because FromIntPtr
                // threw is not released.
                if (gch.IsAllocated)
                {
                    gch.Free();
                }
            }
        }

        [MonoPInvokeCallback(typeof(OmniClientFileStatusCallback))]
        internal static unsafe void FileStatus(void* userData, sbyte* url, OmniClientFileStatus status, int percentage)
        {
            try
            {
                var urlStr = Marshal.PtrToStringUTF8(new IntPtr(url));

                // Only the Copying status is acted on, and any other status falls through without
                // doing anything.
                switch (status)
                {
                    case OmniClientFileStatus.eOmniClientFileStatus_Copying:
                        // if a progress UI has been registered then send the signal
                        var client = (OmniClient)GCHandle.FromIntPtr(new IntPtr(userData)).Target;
                        // Progress is forwarded only for URLs that have a reporter registered in
                        // UrlToProgressMap, and other URLs are ignored.
                        if (client.UrlToProgressMap.ContainsKey(urlStr))
                        {
                            client.UrlToProgressMap[urlStr].Report(percentage);

                            // When the copy reaches 100 the reporter is removed, so later reports
                            // for the same URL are dropped until a reporter is registered again.
                            if (percentage == 100)
                            {
                                client.UrlToProgressMap.Remove(urlStr);
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions such as a failed cast of the client handle are logged here rather
                // than thrown back into the native caller.
                Debug.LogException(ex);
            }
        }
    }
}
