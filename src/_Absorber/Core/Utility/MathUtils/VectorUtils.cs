using UnityEngine;

namespace _Absorber.Core.Utility.MathUtils
{
    public static class VectorUtils
    {
        /// <summary>
        /// Maps a point from one rectangle (fromMin..fromMax) to another (toMin..toMax), each axis
        /// linearly and without clamping; a zero-sized source axis maps to toMin.
        /// </summary>
        public static Vector2 CastRangeVector2(Vector2 value, Vector2 fromMin, Vector2 fromMax, Vector2 toMin, Vector2 toMax)
        {
            return new Vector2(
                CastRange(value.x, fromMin.x, fromMax.x, toMin.x, toMax.x),
                CastRange(value.y, fromMin.y, fromMax.y, toMin.y, toMax.y));
        }

        private static float CastRange(float value, float fromMin, float fromMax, float toMin, float toMax)
        {
            float span = fromMax - fromMin;
            if (span == 0f)
                return toMin;
            return toMin + (value - fromMin) / span * (toMax - toMin);
        }
    }
}
