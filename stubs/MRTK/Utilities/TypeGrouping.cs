// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Utilities.TypeGrouping: how a type picker groups types.
namespace Microsoft.MixedReality.Toolkit.Utilities
{
    public enum TypeGrouping
    {
        None,
        ByNamespace,
        ByNamespaceFlat,
        ByAddComponentMenu,
    }
}
