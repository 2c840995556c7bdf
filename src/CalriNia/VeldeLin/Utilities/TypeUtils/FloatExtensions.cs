/*
 * Replaces NaN floats with zero and leaves every other value, including infinities, unchanged.
 */
namespace CalriNia.VeldeLin.Utilities.TypeUtils
{
    public static class FloatExtensions
    {
        public static float FixNaNToZero(this float value)
        {
            return float.IsNaN(value) ? 0.0f : value;
        }
    }
}
