/*
 * Declares the managed entry points into the native omniclient library. Every member of omni is a
 * static extern P/Invoke stub, bound by its exact export name with the C calling convention, apart
 * from two ulong constants. No managed logic runs in between: arguments cross as raw pointers,
 * integers and enums, and native results come back unchanged. Most operations take an sbyte* C
 * string, an opaque userData pointer and a callback function pointer, and return a UInt64 of the
 * type that ClientStop, ClientWait and ClientWaitFor accept. Allocation and free stubs come in
 * pairs that share one pointer type, and register stubs return uint handles of the type
 * ClientUnregisterCallback takes.
 */
using System;
using System.Runtime.InteropServices;
namespace Omniverse
{
    namespace Interop
    {

        /// <summary>
        /// The class is unsafe because almost every signature uses raw pointers, so callers need
        /// unsafe code enabled. Any managed memory whose address is passed must stay pinned, for
        /// example with fixed, for the whole call. Being internal, the stubs can only be reached
        /// from inside this assembly.
        /// </summary>
        unsafe internal static class omni
        {
            /// <summary>
            /// Nothing in this class derives this value. As a const it is copied into each call
            /// site at compile time, so changing it means rebuilding every user. It has the same
            /// 64-bit unsigned width as ClientInitialize's version parameter.
            /// </summary>
            public const ulong kOmniClientVersion = 563091687342080;
            /// <summary>
            /// Zero as a request id. The asynchronous stubs return plain UInt64 values, and
            /// ClientStop, ClientWait, ClientWaitFor and ClientSendMessage take that same type, so
            /// checks against this constant are simple integer comparisons.
            /// </summary>
            public const ulong kInvalidRequestId = 0;

            /// <summary>
            /// The runtime resolves "omniclient" on the first call to any stub and probes platform
            /// forms such as omniclient.dll or libomniclient.so. A missing library throws
            /// DllNotFoundException and a missing export throws EntryPointNotFoundException at that
            /// first call, not when the class loads. ExactSpelling stops probing for A or W
            /// suffixed names. If callback comes from Marshal.GetFunctionPointerForDelegate, the
            /// delegate must stay referenced for as long as native code may call it, or the GC can
            /// collect it.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientSetLogCallback", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientSetLogCallback(System.IntPtr callback);
            /// <summary>
            /// Enum arguments are marshalled as I4, a 32-bit signed integer. The managed enum
            /// values must therefore match the native numbering, and renumbering an enum silently
            /// changes what native code receives.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientSetLogLevel", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientSetLogLevel([MarshalAs(UnmanagedType.I4)] OmniClientLogLevel level);
            /// <summary>
            /// The native char pointer is returned as is. Nothing here copies or frees it, so
            /// turning it into a managed string, for example with new string(sbyte*), and managing
            /// its lifetime are left to the caller.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientGetLogLevelString", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientGetLogLevelString([MarshalAs(UnmanagedType.I4)] OmniClientLogLevel level);
            /// <summary>
            /// Returns one C char as an sbyte, not a pointer. Byte values above 127 come back
            /// negative, so a cast to char must allow for sign extension.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientGetLogLevelChar", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte ClientGetLogLevelChar([MarshalAs(UnmanagedType.I4)] OmniClientLogLevel level);
            /// <summary>
            /// The result is marshalled as I1, a single byte, so callers get the raw byte with no
            /// four-byte BOOL conversion. The version goes across as a 64-bit unsigned value.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientInitialize", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern byte ClientInitialize(UInt64 version);
            /// <summary>
            /// Takes nothing and returns nothing. No state in this class records whether
            /// ClientInitialize ran, so call order is left entirely to callers.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientShutdown", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientShutdown();
            [DllImport("omniclient", EntryPoint = "omniClientGetVersionString", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientGetVersionString();
            /// <summary>
            /// All three strings are passed as separate raw pointers with no null check or
            /// conversion here. Each must be NUL-terminated and remain valid for the duration of
            /// the call.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientSetProductInfo", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientSetProductInfo(sbyte* name, sbyte* version, sbyte* extra);
            /// <summary>
            /// OmniClientContent is returned by value, so its managed layout must match the native
            /// struct exactly. The size is marshalled as SysUInt, which is 4 bytes in a 32-bit
            /// process and 8 in a 64-bit one.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientAllocContent", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern OmniClientContent ClientAllocContent([MarshalAs(UnmanagedType.SysUInt)] UIntPtr size);
            /// <summary>
            /// Takes a caller-owned buffer address plus its size. The stub neither pins nor copies
            /// the memory, so a managed array passed here must be pinned by the caller at least for
            /// the call.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientReferenceContent", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern OmniClientContent ClientReferenceContent(void* buffer, [MarshalAs(UnmanagedType.SysUInt)] UIntPtr size);
            /// <summary>
            /// The source struct goes in by pointer, which lets native code change the caller's
            /// copy in place, and a new struct comes back by value. Callers pass the address of a
            /// local OmniClientContent.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientMoveContent", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern OmniClientContent ClientMoveContent(OmniClientContent* content);
            /// <summary>
            /// Same shape as ClientMoveContent: the source is passed by pointer and the result
            /// returned by value. The two differ only in which native export they bind.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientCopyContent", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern OmniClientContent ClientCopyContent(OmniClientContent* content);
            /// <summary>
            /// Takes OmniClientContent*, the same struct that the alloc, reference, move and copy
            /// stubs return by value. Callers therefore pass the address of the local that holds
            /// it.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientFreeContent", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientFreeContent(OmniClientContent* content);
            /// <summary>
            /// Returns a uint handle of the type ClientUnregisterCallback accepts. userData travels
            /// to native code as an opaque address and is never read on the managed side.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientRegisterConnectionStatusCallback", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint ClientRegisterConnectionStatusCallback(void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientGetConnectionStatusString", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientGetConnectionStatusString([MarshalAs(UnmanagedType.I4)] OmniClientConnectionStatus connectionStatus);
            /// <summary>
            /// Same registration shape as the connection status stub: an opaque userData, a
            /// function pointer, and a uint handle back.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientRegisterFileStatusCallback", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint ClientRegisterFileStatusCallback(void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientGetFileStatusString", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientGetFileStatusString([MarshalAs(UnmanagedType.I4)] OmniClientFileStatus fileStatus);
            /// <summary>
            /// U4 on a uint is the same 32-bit marshalling the runtime would choose anyway. The
            /// handle type matches the results of every Register stub here.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientUnregisterCallback", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientUnregisterCallback([MarshalAs(UnmanagedType.U4)] uint handle);
            [DllImport("omniclient", EntryPoint = "omniClientGetResultString", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientGetResultString([MarshalAs(UnmanagedType.I4)] OmniClientResult result);
            /// <summary>
            /// U8 gives a 64-bit unsigned argument, matching the UInt64 returned by the
            /// asynchronous stubs such as ClientStat or ClientReadFile.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientStop", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientStop([MarshalAs(UnmanagedType.U8)] UInt64 requestId);
            /// <summary>
            /// Takes no timeout, unlike ClientWaitFor. The managed thread stays inside this call
            /// until the native function returns.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientWait", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientWait([MarshalAs(UnmanagedType.U8)] UInt64 requestId);
            /// <summary>
            /// milliseconds is unsigned 64-bit, so a negative value cannot be expressed. Casting a
            /// negative long wraps: (ulong)(-1L) becomes 18446744073709551615. The result comes
            /// back as one raw byte.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientWaitFor", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern byte ClientWaitFor([MarshalAs(UnmanagedType.U8)] UInt64 requestId, [MarshalAs(UnmanagedType.U8)] UInt64 milliseconds);
            [DllImport("omniclient", EntryPoint = "omniClientSetAlias", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientSetAlias(sbyte* src, sbyte* dst);
            /// <summary>
            /// Returns a raw OmniIDLCPPInitializerReactor pointer. C# allows pointers only to
            /// unmanaged types, so that struct must contain no managed references.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientGetReactor", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern OmniIDLCPPInitializerReactor* ClientGetReactor();
            [DllImport("omniclient", EntryPoint = "omniClientAddBookmark", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientAddBookmark(sbyte* name, sbyte* url);
            [DllImport("omniclient", EntryPoint = "omniClientRemoveBookmark", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientRemoveBookmark(sbyte* name);
            /// <summary>
            /// Unlike the add and remove bookmark stubs, this one takes userData and a callback and
            /// returns a UInt64 request id like the other asynchronous stubs.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientListBookmarks", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern UInt64 ClientListBookmarks(void* userData, System.IntPtr callback);
            /// <summary>
            /// Returns an OmniClientUrl pointer whose fields the caller reads through the struct
            /// layout. ClientFreeUrl takes the same pointer type, as do ClientMakeUrl and
            /// ClientCombineUrls2.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientBreakUrl", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern OmniClientUrl* ClientBreakUrl(sbyte* url);
            /// <summary>
            /// Same return type as ClientBreakUrl, so results from either stub can go to
            /// ClientFreeUrl or ClientMakeUrl.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientBreakUrlReference", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern OmniClientUrl* ClientBreakUrlReference(sbyte* urlReference);
            [DllImport("omniclient", EntryPoint = "omniClientFreeUrl", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientFreeUrl(OmniClientUrl* url);
            /// <summary>
            /// Follows the buffer pattern shared by several string-producing stubs: a caller buffer
            /// plus the address of a UIntPtr size. Because the size goes by pointer, the call can
            /// change it, so callers pass &amp;localSize and read the local again afterwards. The
            /// sbyte* result is separate from buffer in the signature.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientMakeUrl", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientMakeUrl(OmniClientUrl* url, sbyte* buffer, UIntPtr* bufferSize);
            /// <summary>
            /// Same buffer and size-pointer pattern as ClientMakeUrl, with a plain path string as
            /// input.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientMakeFileUrl", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientMakeFileUrl(sbyte* path, sbyte* buffer, UIntPtr* bufferSize);
            /// <summary>
            /// Same buffer and size-pointer pattern, so callers allocate a buffer, pass its
            /// capacity by address, and read the returned pointer.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientNormalizeUrl", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientNormalizeUrl(sbyte* url, sbyte* buffer, UIntPtr* bufferSize);
            /// <summary>
            /// Takes both URLs explicitly, then the same buffer and size-pointer pair as
            /// ClientMakeUrl.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientCombineUrls", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientCombineUrls(sbyte* baseUrl, sbyte* otherUrl, sbyte* buffer, UIntPtr* bufferSize);
            /// <summary>
            /// Returns an OmniClientUrl* instead of filling a buffer. That pointer type is the one
            /// ClientFreeUrl accepts.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientCombineUrls2", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern OmniClientUrl* ClientCombineUrls2(OmniClientUrl* baseUrl, sbyte* otherUrl);
            /// <summary>
            /// Only otherUrl is passed, with no base. The stubs that take or return a base URL are
            /// ClientPushBaseUrl, ClientPopBaseUrl and ClientGetBaseUrl.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientCombineWithBaseUrl", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientCombineWithBaseUrl(sbyte* otherUrl, sbyte* buffer, UIntPtr* bufferSize);
            /// <summary>
            /// Same single-argument input as ClientCombineWithBaseUrl, but returns an
            /// OmniClientUrl* in place of using a caller buffer.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientCombineWithBaseUrl2", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern OmniClientUrl* ClientCombineWithBaseUrl2(sbyte* otherUrl);
            /// <summary>
            /// Two input URLs followed by the usual buffer and size-pointer pair.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientMakeRelativeUrl", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientMakeRelativeUrl(sbyte* baseUrl, sbyte* otherUrl, sbyte* buffer, UIntPtr* bufferSize);
            [DllImport("omniclient", EntryPoint = "omniClientMakePrintable", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientMakePrintable(sbyte* @string, sbyte* buffer, UIntPtr* bufferSize);
            /// <summary>
            /// Returns a uint handle of the type ClientUnregisterCallback and
            /// ClientAuthenticationCancel take.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientRegisterAuthCallback", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint ClientRegisterAuthCallback(void* userData, System.IntPtr callback);
            /// <summary>
            /// Returns void, unlike the Register stubs, so there is no handle to unregister
            /// afterwards.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientSetAuthenticationMessageBoxCallback", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientSetAuthenticationMessageBoxCallback(void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientRegisterAuthDeviceFlowCallback", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint ClientRegisterAuthDeviceFlowCallback(void* userData, System.IntPtr callback);
            /// <summary>
            /// Takes a plain uint handle, the same type the auth Register stubs return.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientAuthenticationCancel", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientAuthenticationCancel(uint authHandle);
            [DllImport("omniclient", EntryPoint = "omniClientSignOut", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientSignOut(sbyte* url);
            [DllImport("omniclient", EntryPoint = "omniClientReconnect", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientReconnect(sbyte* url);
            /// <summary>
            /// The argument and the result are the same enum, both marshalled as 32-bit integers,
            /// so the returned value can be passed straight back in.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientSetRetries", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I4)]
            public static extern OmniClientRetryBehavior ClientSetRetries([MarshalAs(UnmanagedType.I4)] OmniClientRetryBehavior retryBehavior);
            /// <summary>
            /// Asynchronous shape shared by most stubs below: a C string URL, an opaque userData
            /// and a callback go in, and a 64-bit request id comes out as U8.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientGetServerInfo", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientGetServerInfo(sbyte* url, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientRefreshAuthToken", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientRefreshAuthToken(sbyte* url, void* userData, System.IntPtr callback);
            /// <summary>
            /// The callback pointer is the only way a result reaches managed code. The returned
            /// UInt64 identifies the request for ClientStop, ClientWait or ClientWaitFor.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientStat", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientStat(sbyte* url, void* userData, System.IntPtr callback);
            /// <summary>
            /// Adds a 32-bit include option ahead of userData. Everything else matches ClientStat.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientStat2", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientStat2(sbyte* url, [MarshalAs(UnmanagedType.I4)] OmniClientListIncludeOption includeOption, void* userData, System.IntPtr callback);
            /// <summary>
            /// Takes two function pointers. Both must stay callable for as long as native code may
            /// use them, so both source delegates must be kept referenced.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientStatSubscribe", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientStatSubscribe(sbyte* url, void* userData, System.IntPtr callback, System.IntPtr subscribeCallback);
            [DllImport("omniclient", EntryPoint = "omniClientStatSubscribe2", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientStatSubscribe2(sbyte* url, [MarshalAs(UnmanagedType.I4)] OmniClientListIncludeOption includeOption, void* userData, System.IntPtr callback, System.IntPtr subscribeCallback);
            /// <summary>
            /// searchPaths is an array of C string pointers that carries no length of its own.
            /// numSearchPaths, a 32-bit uint, is the only size information native code receives.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientResolve", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientResolve(sbyte* relativePath, sbyte** searchPaths, uint numSearchPaths, void* userData, System.IntPtr callback);
            /// <summary>
            /// Same array and count pair as ClientResolve, plus a second function pointer for
            /// subscription.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientResolveSubscribe", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientResolveSubscribe(sbyte* relativePath, sbyte** searchPaths, uint numSearchPaths, void* userData, System.IntPtr callback, System.IntPtr subscribeCallback);
            [DllImport("omniclient", EntryPoint = "omniClientAddDefaultSearchPath", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientAddDefaultSearchPath(sbyte* searchPath);
            [DllImport("omniclient", EntryPoint = "omniClientRemoveDefaultSearchPath", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientRemoveDefaultSearchPath(sbyte* searchPath);
            /// <summary>
            /// The caller supplies an array with room for maxSearchPaths pointers, and the uint
            /// result comes back as a plain 32-bit count. The array's length is not passed
            /// separately.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientGetDefaultSearchPaths", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint ClientGetDefaultSearchPaths(sbyte** searchPaths, uint maxSearchPaths);
            [DllImport("omniclient", EntryPoint = "omniClientPushBaseUrl", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientPushBaseUrl(sbyte* baseUrl);
            /// <summary>
            /// Takes a URL and returns one raw byte marshalled as I1.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientPopBaseUrl", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern byte ClientPopBaseUrl(sbyte* baseUrl);
            /// <summary>
            /// Returns a raw char pointer with no copying. Converting it to a managed string is up
            /// to the caller.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientGetBaseUrl", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientGetBaseUrl();
            [DllImport("omniclient", EntryPoint = "omniClientList", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientList(sbyte* url, void* userData, System.IntPtr callback);
            /// <summary>
            /// Same as ClientList with a 32-bit include option added.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientList2", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientList2(sbyte* url, [MarshalAs(UnmanagedType.I4)] OmniClientListIncludeOption includeOption, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientListSubscribe", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientListSubscribe(sbyte* url, void* userData, System.IntPtr callback, System.IntPtr subscribeCallback);
            /// <summary>
            /// Combines the include option with two function pointers. Both delegates behind them
            /// must stay alive.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientListSubscribe2", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientListSubscribe2(sbyte* url, [MarshalAs(UnmanagedType.I4)] OmniClientListIncludeOption includeOption, void* userData, System.IntPtr callback, System.IntPtr subscribeCallback);
            /// <summary>
            /// Takes a one-byte flag marshalled as I1, not a C# bool.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientBypassListCache", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientBypassListCache([MarshalAs(UnmanagedType.I1)] byte bypass);
            [DllImport("omniclient", EntryPoint = "omniClientDelete", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientDelete(sbyte* url, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientUndelete", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientUndelete(sbyte* url, void* userData, System.IntPtr callback);
            /// <summary>
            /// obliterateCheckpoints is a one-byte flag, so callers pass 0 or a nonzero byte.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientObliterate", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientObliterate(sbyte* url, [MarshalAs(UnmanagedType.I1)] byte obliterateCheckpoints, void* userData, System.IntPtr callback);
            /// <summary>
            /// The optional arguments on an extern method are baked into each call site at compile
            /// time. Omitting them passes the enum default and a null message pointer, and changing
            /// the defaults requires recompiling callers.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientCopy", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientCopy(sbyte* srcUrl, sbyte* dstUrl, void* userData, System.IntPtr callback, OmniClientCopyBehavior behavior = OmniClientCopyBehavior.eOmniClientCopy_ErrorIfExists, sbyte* message = null);
            /// <summary>
            /// Same argument list and compile-time defaults as ClientCopy.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientMove", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientMove(sbyte* srcUrl, sbyte* dstUrl, void* userData, System.IntPtr callback, OmniClientCopyBehavior behavior = OmniClientCopyBehavior.eOmniClientCopy_ErrorIfExists, sbyte* message = null);
            [DllImport("omniclient", EntryPoint = "omniClientCreateFolder", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientCreateFolder(sbyte* url, void* userData, System.IntPtr callback);
            /// <summary>
            /// content is passed by pointer, so the caller's OmniClientContent must sit at a fixed
            /// address, such as a local, during the call. message defaults to a null pointer.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientWriteFile", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientWriteFile(sbyte* url, OmniClientContent* content, void* userData, System.IntPtr callback, sbyte* message = null);
            /// <summary>
            /// Same parameter list as ClientWriteFile, bound to a different export.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientWriteFileEx", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientWriteFileEx(sbyte* url, OmniClientContent* content, void* userData, System.IntPtr callback, sbyte* message = null);
            [DllImport("omniclient", EntryPoint = "omniClientReadFile", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientReadFile(sbyte* url, void* userData, System.IntPtr callback);
            /// <summary>
            /// download is a one-byte flag marshalled as I1.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientGetLocalFile", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientGetLocalFile(sbyte* url, [MarshalAs(UnmanagedType.I1)] byte download, void* userData, System.IntPtr callback);
            /// <summary>
            /// The UInt64 returned here has the type ClientSendMessage takes as joinRequestId.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientJoinChannel", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientJoinChannel(sbyte* url, void* userData, System.IntPtr callback);
            /// <summary>
            /// The first argument is a request id returned by ClientJoinChannel. content goes by
            /// pointer, as in ClientWriteFile.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientSendMessage", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientSendMessage([MarshalAs(UnmanagedType.U8)] UInt64 joinRequestId, OmniClientContent* content, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientGetAcls", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientGetAcls(sbyte* url, void* userData, System.IntPtr callback);
            /// <summary>
            /// entries is a raw pointer to OmniClientAclEntry structs, and numEntries is the only
            /// length information sent. That struct must be unmanaged and laid out like its native
            /// counterpart.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientSetAcls", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientSetAcls(sbyte* url, uint numEntries, OmniClientAclEntry* entries, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientLock", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientLock(sbyte* url, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientUnlock", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientUnlock(sbyte* url, void* userData, System.IntPtr callback);
            /// <summary>
            /// comment is a C string and force a one-byte I1 flag, followed by the usual userData
            /// and callback pair.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientCreateCheckpoint", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientCreateCheckpoint(sbyte* url, sbyte* comment, [MarshalAs(UnmanagedType.I1)] byte force, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientListCheckpoints", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientListCheckpoints(sbyte* url, void* userData, System.IntPtr callback);
            /// <summary>
            /// Returns a pointer of the type ClientFreeBranchAndCheckpoint takes.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientGetBranchAndCheckpointFromQuery", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern OmniClientBranchAndCheckpoint* ClientGetBranchAndCheckpointFromQuery(sbyte* query);
            [DllImport("omniclient", EntryPoint = "omniClientFreeBranchAndCheckpoint", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientFreeBranchAndCheckpoint(OmniClientBranchAndCheckpoint* param0);
            /// <summary>
            /// Takes the checkpoint as a plain 64-bit value, then the same buffer and size-pointer
            /// pair as the URL builders.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientMakeQueryFromBranchAndCheckpoint", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientMakeQueryFromBranchAndCheckpoint(sbyte* branch, UInt64 checkpoint, sbyte* buffer, UIntPtr* bufferSize);
            [DllImport("omniclient", EntryPoint = "omniClientGetGroups", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientGetGroups(sbyte* url, void* userData, System.IntPtr callback);
            /// <summary>
            /// Group and user stubs all start with a server URL string, followed by one or more
            /// name strings, then userData and a callback.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientGetGroupUsers", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientGetGroupUsers(sbyte* url, sbyte* group, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientCreateGroup", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientCreateGroup(sbyte* url, sbyte* group, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientRenameGroup", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientRenameGroup(sbyte* url, sbyte* group, sbyte* newGroup, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientRemoveGroup", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientRemoveGroup(sbyte* url, sbyte* group, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientGetUsers", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientGetUsers(sbyte* url, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientGetUserGroups", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientGetUserGroups(sbyte* url, sbyte* user, void* userData, System.IntPtr callback);
            /// <summary>
            /// user and group are separate C strings, so their order in the call matters: user
            /// comes first, then group.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientAddUserToGroup", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientAddUserToGroup(sbyte* url, sbyte* user, sbyte* group, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientRemoveUserFromGroup", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientRemoveUserFromGroup(sbyte* url, sbyte* user, sbyte* group, void* userData, System.IntPtr callback);
            /// <summary>
            /// Takes a single function pointer with no userData and returns nothing, so no handle
            /// comes back.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientLiveSetQueuedCallback", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientLiveSetQueuedCallback(System.IntPtr callback);
            /// <summary>
            /// Returns a 32-bit handle, explicitly marshalled as U4, of the type
            /// ClientUnregisterCallback takes.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientLiveRegisterQueuedCallback2", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U4)]
            public static extern uint ClientLiveRegisterQueuedCallback2(void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientLiveProcess", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientLiveProcess();
            /// <summary>
            /// serverTime is a 64-bit value of the same type ClientLiveGetLatestServerTime returns.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientLiveProcessUpTo", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientLiveProcessUpTo(sbyte* url, UInt64 serverTime);
            /// <summary>
            /// Returns an unsigned 64-bit value as U8 for the given URL.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientLiveGetLatestServerTime", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientLiveGetLatestServerTime(sbyte* url);
            [DllImport("omniclient", EntryPoint = "omniClientLiveWaitForPendingUpdates", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientLiveWaitForPendingUpdates();
            /// <summary>
            /// Three 32-bit unsigned arguments passed positionally. Swapping them compiles
            /// silently, because all three share one type.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientLiveConfigureJitterReduction", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientLiveConfigureJitterReduction([MarshalAs(UnmanagedType.U4)] uint delayConstantMilliseconds, [MarshalAs(UnmanagedType.U4)] uint delayMultiple, [MarshalAs(UnmanagedType.U4)] uint delayMaximumMilliseconds);
            /// <summary>
            /// Same registration shape as ClientLiveRegisterQueuedCallback2, returning a U4 handle.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientLiveRegisterProcessUpdatesCallback", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U4)]
            public static extern uint ClientLiveRegisterProcessUpdatesCallback(void* userData, System.IntPtr callback);
            /// <summary>
            /// Two UInt64 values are passed by value before userData, and a UInt64 request id comes
            /// back.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientLiveRead", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientLiveRead(sbyte* url, UInt64 haveObjectId, UInt64 haveSequenceNum, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientLiveRead2", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientLiveRead2(sbyte* url, UInt64 haveObjectId, UInt64 haveSequenceNum, void* userData, System.IntPtr callback);
            /// <summary>
            /// content goes by pointer, so the struct must stay at a fixed address during the call.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientLiveCreate", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientLiveCreate(sbyte* url, OmniClientContent* content, void* userData, System.IntPtr callback);
            /// <summary>
            /// objectId is a plain 64-bit value placed between the URL and the content pointer.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientLiveUpdate", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientLiveUpdate(sbyte* url, UInt64 objectId, OmniClientContent* content, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientLiveUpdate2", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientLiveUpdate2(sbyte* url, UInt64 objectId, OmniClientContent* content, void* userData, System.IntPtr callback);
            /// <summary>
            /// Eight arguments: six C strings and two one-byte I1 flags. The result is an enum
            /// marshalled as a 32-bit integer, which is returned directly instead of through a
            /// callback.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientSetS3Configuration", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I4)]
            public static extern OmniClientResult ClientSetS3Configuration(sbyte* url, sbyte* bucket, sbyte* region, sbyte* accessKeyId, sbyte* secretAccessKey, sbyte* cloudfrontUrl, [MarshalAs(UnmanagedType.I1)] byte cloudfrontForList, [MarshalAs(UnmanagedType.I1)] byte writeConfig);
            /// <summary>
            /// Returns a U4 handle, like the other Register stubs.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientRegisterCacheBypassStatusCallback", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U4)]
            public static extern uint ClientRegisterCacheBypassStatusCallback(void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientGetCacheBypassStatusString", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientGetCacheBypassStatusString([MarshalAs(UnmanagedType.I4)] OmniClientCacheBypassStatus status);
            /// <summary>
            /// The argument and the result share one enum type marshalled as I4, so the returned
            /// status can be passed straight back in.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientSetCacheBypassStatus", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I4)]
            public static extern OmniClientCacheBypassStatus ClientSetCacheBypassStatus([MarshalAs(UnmanagedType.I4)] OmniClientCacheBypassStatus status);
            [DllImport("omniclient", EntryPoint = "omniClientConfigReload", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientConfigReload();
            /// <summary>
            /// Returns a raw char pointer. ClientConfigFreeString takes the same sbyte* type.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientConfigGetString", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern sbyte* ClientConfigGetString(sbyte* key);
            [DllImport("omniclient", EntryPoint = "omniClientConfigFreeString", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientConfigFreeString(sbyte* str);
            /// <summary>
            /// A C# long is always 64 bits, so value goes across as a 64-bit signed integer.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientConfigSetInt", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientConfigSetInt(sbyte* key, long value);
            /// <summary>
            /// Takes no URL: just userData and a callback, with a U8 request id returned.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientGetOmniHubVersion", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientGetOmniHubVersion(void* userData, System.IntPtr callback);
            /// <summary>
            /// context and key are C strings, and content is passed by pointer, as in
            /// ClientWriteFile.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientKvCacheSet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientKvCacheSet(sbyte* context, sbyte* key, OmniClientContent* content, void* userData, System.IntPtr callback);
            [DllImport("omniclient", EntryPoint = "omniClientKvCacheGet", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientKvCacheGet(sbyte* context, sbyte* key, void* userData, System.IntPtr callback);
            /// <summary>
            /// reportSize is a one-byte I1 flag placed before userData.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientKvCacheStat", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.U8)]
            public static extern UInt64 ClientKvCacheStat(sbyte* context, sbyte* key, [MarshalAs(UnmanagedType.I1)] byte reportSize, void* userData, System.IntPtr callback);
            /// <summary>
            /// Returns one raw byte marshalled as I1, with no BOOL conversion.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientTraceStart", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            [return: MarshalAs(UnmanagedType.I1)]
            public static extern byte ClientTraceStart();
            /// <summary>
            /// Takes and returns nothing, so its pairing with ClientTraceStart rests only on the
            /// order in which callers make the two calls.
            /// </summary>
            [DllImport("omniclient", EntryPoint = "omniClientTraceStop", ExactSpelling = true, CallingConvention = CallingConvention.Cdecl)]
            public static extern void ClientTraceStop();
        }
    }
}
