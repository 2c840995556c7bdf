// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.Input.InputSourceType: kinds of input source.
namespace Microsoft.MixedReality.Toolkit.Input
{
    public enum InputSourceType
    {
        Other = 0,
        Hand,
        Controller,
        Voice,
        Head,
        Eyes,
        Pen,
        Finger,
        Keyboard,
        Mouse,
    }
}
