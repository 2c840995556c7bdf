/*
 * Supported aspect ratios, each named by width then height, such as W16H9.
 */
using JetBrains.Annotations;

namespace _Absorber.AppUI.Components.Field.Utils.Enums
{
    [UsedImplicitly]
    public enum AspectRatio
    {
        W16H10,
        W16H9,
        W4H3,
        W1H1,
        W3H2,
    }
}
