// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.SelectionModes: how an Interactable's dimensions work (button, toggle, multi).
namespace Microsoft.MixedReality.Toolkit.UI
{
    public enum SelectionModes
    {
        Button,
        Toggle,
        MultiDimension,
        Invalid,
    }
}
