// Stand-in for the native USD runtime behind pxr/USD.NET (Pixar USD bindings): the native USD library is not present, so stages cannot be opened.
namespace pxr
{
    internal static class UsdRuntime
    {
        public const string Missing = "The native USD library (UsdCs) is not available on this machine.";
    }
}
