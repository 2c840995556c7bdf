// Stand-in for Reprise RLM's C# P/Invoke class RLM (licence client library): no licence server exists here, so every checkout is refused.
using System;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

public static class RLM
{
    /// <summary>Status of a checkout that could not reach a licence server (RLM's "communications error").</summary>
    public const int RLM_EH_CONNECTION_REFUSED = -17;

    private const string RefusalText =
        "Error communicating with the license server (RLM status -17)\n" +
        "No license server answers on this machine: license checkout refused.";

    private static long _nextHandle = 0x1000;
    private static readonly ConcurrentDictionary<nint, int> Status = new ConcurrentDictionary<nint, int>();
    private static readonly ConcurrentDictionary<nint, nint> Texts = new ConcurrentDictionary<nint, nint>();

    private static nint NewHandle(int status)
    {
        var handle = (nint)Interlocked.Increment(ref _nextHandle);
        Status[handle] = status;
        return handle;
    }

    /// <summary>Starts the client. It starts, but knows no licence server.</summary>
    public static IntPtr rlm_init(string licenseLocation, string appPath, string license) => NewHandle(0);

    public static int rlm_stat(IntPtr rlmHandle) => rlmHandle != IntPtr.Zero && Status.TryGetValue(rlmHandle, out var s) ? s : RLM_EH_CONNECTION_REFUSED;

    public static void rlm_close(IntPtr rlmHandle)
    {
        Status.TryRemove(rlmHandle, out _);
        if (Texts.TryRemove(rlmHandle, out var text)) Marshal.FreeHGlobal(text);
    }

    public static int rlm_putenv(string setting)
    {
        var split = setting?.IndexOf('=') ?? -1;
        if (split <= 0) return -1;
        Environment.SetEnvironmentVariable(setting.Substring(0, split), setting.Substring(split + 1));
        return 0;
    }

    /// <summary>Always returns a licence handle whose status is the refusal.</summary>
    public static IntPtr rlm_checkout(IntPtr rlmHandle, string product, string version, int count) => NewHandle(RLM_EH_CONNECTION_REFUSED);

    public static int rlm_checkin(IntPtr licenseHandle)
    {
        Status.TryRemove(licenseHandle, out _);
        return 0;
    }

    public static int rlm_license_stat(IntPtr licenseHandle) =>
        licenseHandle != IntPtr.Zero && Status.TryGetValue(licenseHandle, out var s) ? s : RLM_EH_CONNECTION_REFUSED;

    /// <summary>
    /// Gives the refusal for whatever handle is passed, whereas the real call reports the health of
    /// the licence's server connection.
    /// </summary>
    public static int rlm_get_attr_health(IntPtr licenseHandle) => RLM_EH_CONNECTION_REFUSED;

    /// <summary>Writes the error text into <paramref name="buffer"/> and returns it as a C string.</summary>
    public static IntPtr rlm_errstring(IntPtr licenseHandle, IntPtr rlmHandle, byte[] buffer)
    {
        var status = licenseHandle != IntPtr.Zero ? rlm_license_stat(licenseHandle) : rlm_stat(rlmHandle);
        var text = status == 0 ? string.Empty : RefusalText;
        if (buffer != null)
        {
            var bytes = Encoding.ASCII.GetBytes(text);
            var length = Math.Min(bytes.Length, buffer.Length - 1);
            Array.Copy(bytes, buffer, length);
            buffer[length] = 0;
        }
        var key = licenseHandle != IntPtr.Zero ? licenseHandle : rlmHandle;
        var pointer = Marshal.StringToHGlobalAnsi(text);
        if (Texts.TryRemove(key, out var old)) Marshal.FreeHGlobal(old);
        Texts[key] = pointer;
        return pointer;
    }

    // A refused checkout carries no licence data.
    public static IntPtr rlm_license_options(IntPtr licenseHandle) => IntPtr.Zero;
    public static IntPtr rlm_license_server(IntPtr licenseHandle) => IntPtr.Zero;
    public static IntPtr rlm_license_hostid(IntPtr licenseHandle) => IntPtr.Zero;
    public static IntPtr rlm_license_product(IntPtr licenseHandle) => IntPtr.Zero;
    public static IntPtr rlm_license_exp(IntPtr licenseHandle) => IntPtr.Zero;
    public static int rlm_license_roaming(IntPtr licenseHandle) => 0;

    /// <summary>No server answers, so there is no product list.</summary>
    public static IntPtr rlm_products(IntPtr rlmHandle, string product, string version) => IntPtr.Zero;
    public static int rlm_product_first(IntPtr products) => -1;
    public static int rlm_product_next(IntPtr products) => -1;
    public static void rlm_products_free(IntPtr products)
    {
    }
    public static IntPtr rlm_product_name(IntPtr products) => IntPtr.Zero;
    public static IntPtr rlm_product_ver(IntPtr products) => IntPtr.Zero;
    public static IntPtr rlm_product_exp(IntPtr products) => IntPtr.Zero;
    public static int rlm_product_exp_days(IntPtr products) => 0;
    public static IntPtr rlm_product_customer(IntPtr products) => IntPtr.Zero;
    public static IntPtr rlm_product_hostid(IntPtr products) => IntPtr.Zero;
    public static IntPtr rlm_product_server(IntPtr products) => IntPtr.Zero;
    public static int rlm_product_isfloating(IntPtr products) => 0;
    public static int rlm_product_isnodelocked(IntPtr products) => 0;
    public static int rlm_product_thisroam(IntPtr products) => 0;
    public static IntPtr rlm_product_options(IntPtr products) => IntPtr.Zero;

    public static string marshalToString(IntPtr pointer) => pointer == IntPtr.Zero ? string.Empty : Marshal.PtrToStringAnsi(pointer);
}
