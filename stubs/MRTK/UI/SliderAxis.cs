// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.SliderAxis: the local axis a slider moves along.
namespace Microsoft.MixedReality.Toolkit.UI
{
    public enum SliderAxis
    {
        XAxis = 0,
        YAxis,
        ZAxis,
    }
}
