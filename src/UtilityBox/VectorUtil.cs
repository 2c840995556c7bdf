/*
 * Adds extension and static helpers for Unity vectors: per-axis setters, component-wise multiply
 * and divide, clamping, negation, conversions between Vector2, Vector2Int, Vector3 and Color,
 * random vectors and a normalized direction. Vector2 and Vector3 are structs, so every helper
 * works on a copy and returns the result; the caller's variable changes only if the result is
 * assigned back.
 */
using UnityEngine;
namespace UtilityBox
{
    public static class VectorUtil
    {
        /// <summary>Set Vector values individually</summary>
        public static Vector3 SetX(this Vector3 vector, float value)
        {
            // Set changes only the local copy, so a bare call like pos.SetX(1) has no effect
            // unless its result is assigned.
            vector.Set(value, vector.y, vector.z);
            return vector;
        }
        
        public static Vector3 SetY(this Vector3 vector, float value)
        {
            vector.Set(vector.x, value, vector.z);
            return vector;
        }
        
        public static Vector3 SetZ(this Vector3 vector, float value)
        {
            vector.Set(vector.x, vector.y, value);
            return vector;
        }

        public static Vector2 ToVector2(this Vector3 vector3)
        {
            // The z component is dropped.
            return new Vector2(vector3.x, vector3.y);
        }
        
        public static string ToFormattedString(this Vector3 vector3, int decimalPrecision = 2)
        {
            // The "n" format rounds each component to the given places, such as (1.23, 4.57, 0.00)
            // for precision 2.
            return vector3.ToString($"n{decimalPrecision}");
        }

        public static Vector3 Clamp(this Vector3 value, float min, float max)
        {
            // The same min and max apply to every axis, so Clamp(0, 1) on (2, -3, 0.5) gives (1,
            // 0, 0.5).
            value.x = Mathf.Clamp(value.x, min, max);
            value.y = Mathf.Clamp(value.y, min, max);
            value.z = Mathf.Clamp(value.z, min, max);
            return value;
        }

        public static Vector3 Negate(this Vector3 vector)
        {
            return vector * -1;
        }

        /// <summary>X = Red, Y = Green, and Z = Blue.</summary>
        public static Color ToColor(this Vector3 vector, float alpha = 1)
        {
            return new Color(vector.x, vector.y, vector.z, alpha);
        }
        
        public static Vector2 SetX(this Vector2 vector, float value)
        {
            vector.Set(value, vector.y);
            return vector;
        }
        
        public static Vector2 SetY(this Vector2 vector, float value)
        {
            vector.Set(vector.x, value);
            return vector;
        }
        
        
        public static Vector2 ToVector2(this Vector2Int vector2Int)
        {
            return new Vector2(vector2Int.x, vector2Int.y);
        }
        
        public static Vector2Int ToVector2Int(this Vector2 vector2)
        {
            // The casts cut off the fraction toward zero, so (1.9, -1.9) becomes (1, -1).
            return new Vector2Int((int)vector2.x, (int)vector2.y);
        }

        public static Vector2 MultiplyComponents(this Vector2 value, float multiplyBy)
        {
            return new Vector2(value.x * multiplyBy, value.y * multiplyBy);
        }

        public static Vector3 DivideComponents(this Vector2 dividend, float dividedBy)
        {
            // The Vector2 result is widened to a Vector3 with z set to 0; a zero divisor gives
            // infinity or NaN, not an exception.
            return new Vector2(dividend.x / dividedBy, dividend.y / dividedBy);
        }
        
        public static Vector2 Negate(this Vector2 vector)
        {
            return vector * -1;
        }
        
        /// <summary>Shortcut to set Vector3 with value.</summary>
        public static Vector3 SetAll(float value)
        {
            return new Vector3(value, value, value);
        }
        
        public static Vector3 Random(float multiplier = 1)
        {
            // The call binds to the three-argument overload with a range of -1 to 1 on each axis.
            return Random(-1, 1, multiplier);
        }

        public static Vector3 Random(float min = -1, float max = 1, float multiplier = 1)
        {
            // The float Range includes both ends, so each axis lands in [min, max] before scaling;
            // with min -1, max 1 and multiplier 5, each component lies in [-5, 5].
            float randomDegree1 = UnityEngine.Random.Range(min, max);
            float randomDegree2 = UnityEngine.Random.Range(min, max);
            float randomDegree3 = UnityEngine.Random.Range(min, max);
            return new Vector3(randomDegree1 * multiplier, randomDegree2 * multiplier, randomDegree3 * multiplier);
        }
        
        public static Vector3 DivideComponents(this Vector3 dividend, float dividedBy)
        {
            return new Vector3(dividend.x / dividedBy, dividend.y / dividedBy, dividend.z / dividedBy);
        }

        public static Vector3 DivideComponents(this Vector3 dividend, Vector3 dividedBy)
        {
            // Each axis is divided by the matching axis of dividedBy, so a zero there gives
            // infinity or NaN for that axis only.
            return new Vector3(dividend.x / dividedBy.x, dividend.y / dividedBy.y, dividend.z / dividedBy.z);
        }

        public static Vector3 MultiplyComponents(this Vector3 value, Vector3 multiplyBy)
        {
            return new Vector3(value.x * multiplyBy.x, value.y * multiplyBy.y, value.z * multiplyBy.z);
        }

        /// <summary>Get direction of Vector3 as position.</summary>
        public static Vector3 GetDirection(Vector3 targetPos, Vector3 initialPos)
        {
            // Unity's normalized gives a zero vector when both positions are equal.
            return (targetPos - initialPos).normalized;
        }
    }
}
