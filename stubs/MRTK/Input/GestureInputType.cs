// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.GestureInputType: kinds of gesture.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public enum GestureInputType
    {
        None = 0,
        Hold,
        Manipulation,
        Navigation,
        Select,
    }
}
