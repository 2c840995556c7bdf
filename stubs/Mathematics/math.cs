// Stand-in for Unity.Mathematics.math (com.unity.mathematics): the static math library, real formulas.
using System;

namespace Unity.Mathematics
{
    public static partial class math
    {
        public const double PI_DBL = 3.14159265358979323846;
        public const float PI = (float)PI_DBL;
        public const float EPSILON = 1.1920929E-07f;
        public const float TORADIANS = PI / 180f;
        public const float TODEGREES = 180f / PI;

        public static float abs(float x) => MathF.Abs(x);
        /// <summary>
        /// MathF.Min returns NaN when either argument is NaN. Unity's math.min returns the other
        /// argument instead: x when y is NaN, and y when only x is NaN.
        /// </summary>
        public static float min(float x, float y) => MathF.Min(x, y);
        /// <summary>
        /// MathF.Max propagates NaN in the same way. Unity's math.max returns whichever argument is
        /// not NaN.
        /// </summary>
        public static float max(float x, float y) => MathF.Max(x, y);
        /// <summary>
        /// Because min and max propagate NaN, clamp(NaN, 0, 1) gives NaN here. In Unity, min(1,
        /// NaN) yields 1 and max(0, 1) yields 1. saturate and the vector clamps inherit this
        /// difference.
        /// </summary>
        public static float clamp(float x, float a, float b) => max(a, min(b, x));
        public static float saturate(float x) => clamp(x, 0, 1);
        public static float sqrt(float x) => MathF.Sqrt(x);
        public static float rsqrt(float x) => 1 / MathF.Sqrt(x);
        public static float pow(float x, float y) => MathF.Pow(x, y);
        public static float sin(float x) => MathF.Sin(x);
        public static float cos(float x) => MathF.Cos(x);
        public static float tan(float x) => MathF.Tan(x);
        public static float asin(float x) => MathF.Asin(x);
        public static float acos(float x) => MathF.Acos(x);
        public static float atan(float x) => MathF.Atan(x);
        public static float atan2(float y, float x) => MathF.Atan2(y, x);
        public static float exp(float x) => MathF.Exp(x);
        public static float log(float x) => MathF.Log(x);
        public static float floor(float x) => MathF.Floor(x);
        public static float ceil(float x) => MathF.Ceiling(x);
        public static float round(float x) => MathF.Round(x);
        public static float sign(float x) => x > 0 ? 1 : x < 0 ? -1 : 0;
        public static float lerp(float x, float y, float s) => x + s * (y - x);
        public static float unlerp(float a, float b, float x) => (x - a) / (b - a);
        public static float remap(float a, float b, float c, float d, float x) => lerp(c, d, unlerp(a, b, x));
        public static float radians(float x) => x * (float)(PI_DBL / 180.0);
        public static float degrees(float x) => x * (float)(180.0 / PI_DBL);
        public static bool isnan(float x) => float.IsNaN(x);

        public static double abs(double x) => Math.Abs(x);
        /// <summary>
        /// Math.Min and Math.Max also return NaN for any NaN argument. Unity's double versions
        /// return the argument that is not NaN, as its float versions do.
        /// </summary>
        public static double min(double x, double y) => Math.Min(x, y);
        public static double max(double x, double y) => Math.Max(x, y);
        public static double clamp(double x, double a, double b) => max(a, min(b, x));
        public static double saturate(double x) => clamp(x, 0, 1);
        public static double sqrt(double x) => Math.Sqrt(x);
        public static double rsqrt(double x) => 1 / Math.Sqrt(x);
        public static double pow(double x, double y) => Math.Pow(x, y);
        public static double sin(double x) => Math.Sin(x);
        public static double cos(double x) => Math.Cos(x);
        public static double tan(double x) => Math.Tan(x);
        public static double asin(double x) => Math.Asin(x);
        public static double acos(double x) => Math.Acos(x);
        public static double atan(double x) => Math.Atan(x);
        public static double atan2(double y, double x) => Math.Atan2(y, x);
        public static double exp(double x) => Math.Exp(x);
        public static double log(double x) => Math.Log(x);
        public static double floor(double x) => Math.Floor(x);
        public static double ceil(double x) => Math.Ceiling(x);
        public static double round(double x) => Math.Round(x);
        public static double sign(double x) => x > 0 ? 1 : x < 0 ? -1 : 0;
        public static double lerp(double x, double y, double s) => x + s * (y - x);
        public static double unlerp(double a, double b, double x) => (x - a) / (b - a);
        public static double remap(double a, double b, double c, double d, double x) => lerp(c, d, unlerp(a, b, x));
        public static double radians(double x) => x * (double)(PI_DBL / 180.0);
        public static double degrees(double x) => x * (double)(180.0 / PI_DBL);
        public static bool isnan(double x) => double.IsNaN(x);

        /// <summary>
        /// Math.Abs throws OverflowException for int.MinValue. Unity computes max(-x, x), which
        /// wraps and returns int.MinValue unchanged.
        /// </summary>
        public static int abs(int x) => Math.Abs(x);
        public static int min(int x, int y) => Math.Min(x, y);
        public static int max(int x, int y) => Math.Max(x, y);
        public static int clamp(int x, int a, int b) => max(a, min(b, x));

        public static float2 abs(float2 v) => new float2(abs(v.x), abs(v.y));
        /// <summary>
        /// The per-component min and max inherit the NaN propagation. For example, min(float2(NaN,
        /// 1), float2(2, 1)).x is NaN here but 2 in Unity.
        /// </summary>
        public static float2 min(float2 x, float2 y) => new float2(min(x.x, y.x), min(x.y, y.y));
        public static float2 max(float2 x, float2 y) => new float2(max(x.x, y.x), max(x.y, y.y));
        public static float2 clamp(float2 x, float2 a, float2 b) => max(a, min(b, x));
        public static float2 saturate(float2 x) => clamp(x, new float2(0f), new float2(1f));
        public static float2 sqrt(float2 v) => new float2(sqrt(v.x), sqrt(v.y));
        public static float2 floor(float2 v) => new float2(floor(v.x), floor(v.y));
        public static float2 round(float2 v) => new float2(round(v.x), round(v.y));
        public static float2 sign(float2 v) => new float2(sign(v.x), sign(v.y));
        public static float2 sin(float2 v) => new float2(sin(v.x), sin(v.y));
        public static float2 cos(float2 v) => new float2(cos(v.x), cos(v.y));
        public static float2 pow(float2 x, float2 y) => new float2(pow(x.x, y.x), pow(x.y, y.y));
        public static float2 radians(float2 v) => new float2(radians(v.x), radians(v.y));
        public static float2 degrees(float2 v) => new float2(degrees(v.x), degrees(v.y));
        public static float2 lerp(float2 x, float2 y, float s) => x + s * (y - x);
        public static float2 lerp(float2 x, float2 y, float2 s) => x + s * (y - x);
        public static float2 remap(float2 a, float2 b, float2 c, float2 d, float2 x) => new float2(remap(a.x, b.x, c.x, d.x, x.x), remap(a.y, b.y, c.y, d.y, x.y));
        public static float dot(float2 x, float2 y) => x.x * y.x + x.y * y.y;
        public static float lengthsq(float2 x) => dot(x, x);
        public static float length(float2 x) => sqrt(dot(x, x));
        public static float distance(float2 x, float2 y) => length(y - x);
        public static float distancesq(float2 x, float2 y) => lengthsq(y - x);
        public static float2 normalize(float2 x) => rsqrt(dot(x, x)) * x;
        public static float2 normalizesafe(float2 x, float2 defaultvalue = default)
        {
            float len = dot(x, x);
            return len > (float)1.17549435e-38f ? x * rsqrt(len) : defaultvalue;
        }
        public static float csum(float2 x) => x.x + x.y;
        /// <summary>
        /// cmin(float2(NaN, 3)) is NaN here. In Unity, min(NaN, 3) falls through to y and gives 3.
        /// The same holds for cmax and the three- and four-component versions.
        /// </summary>
        public static float cmin(float2 x) => min(x.x, x.y);
        public static float cmax(float2 x) => max(x.x, x.y);

        public static float3 abs(float3 v) => new float3(abs(v.x), abs(v.y), abs(v.z));
        public static float3 min(float3 x, float3 y) => new float3(min(x.x, y.x), min(x.y, y.y), min(x.z, y.z));
        public static float3 max(float3 x, float3 y) => new float3(max(x.x, y.x), max(x.y, y.y), max(x.z, y.z));
        public static float3 clamp(float3 x, float3 a, float3 b) => max(a, min(b, x));
        public static float3 saturate(float3 x) => clamp(x, new float3(0f), new float3(1f));
        public static float3 sqrt(float3 v) => new float3(sqrt(v.x), sqrt(v.y), sqrt(v.z));
        public static float3 floor(float3 v) => new float3(floor(v.x), floor(v.y), floor(v.z));
        public static float3 round(float3 v) => new float3(round(v.x), round(v.y), round(v.z));
        public static float3 sign(float3 v) => new float3(sign(v.x), sign(v.y), sign(v.z));
        public static float3 sin(float3 v) => new float3(sin(v.x), sin(v.y), sin(v.z));
        public static float3 cos(float3 v) => new float3(cos(v.x), cos(v.y), cos(v.z));
        public static float3 pow(float3 x, float3 y) => new float3(pow(x.x, y.x), pow(x.y, y.y), pow(x.z, y.z));
        public static float3 radians(float3 v) => new float3(radians(v.x), radians(v.y), radians(v.z));
        public static float3 degrees(float3 v) => new float3(degrees(v.x), degrees(v.y), degrees(v.z));
        public static float3 lerp(float3 x, float3 y, float s) => x + s * (y - x);
        public static float3 lerp(float3 x, float3 y, float3 s) => x + s * (y - x);
        public static float3 remap(float3 a, float3 b, float3 c, float3 d, float3 x) => new float3(remap(a.x, b.x, c.x, d.x, x.x), remap(a.y, b.y, c.y, d.y, x.y), remap(a.z, b.z, c.z, d.z, x.z));
        public static float dot(float3 x, float3 y) => x.x * y.x + x.y * y.y + x.z * y.z;
        public static float lengthsq(float3 x) => dot(x, x);
        public static float length(float3 x) => sqrt(dot(x, x));
        public static float distance(float3 x, float3 y) => length(y - x);
        public static float distancesq(float3 x, float3 y) => lengthsq(y - x);
        public static float3 normalize(float3 x) => rsqrt(dot(x, x)) * x;
        public static float3 normalizesafe(float3 x, float3 defaultvalue = default)
        {
            float len = dot(x, x);
            return len > (float)1.17549435e-38f ? x * rsqrt(len) : defaultvalue;
        }
        public static float csum(float3 x) => x.x + x.y + x.z;
        public static float cmin(float3 x) => min(min(x.x, x.y), x.z);
        public static float cmax(float3 x) => max(max(x.x, x.y), x.z);

        public static float4 abs(float4 v) => new float4(abs(v.x), abs(v.y), abs(v.z), abs(v.w));
        public static float4 min(float4 x, float4 y) => new float4(min(x.x, y.x), min(x.y, y.y), min(x.z, y.z), min(x.w, y.w));
        public static float4 max(float4 x, float4 y) => new float4(max(x.x, y.x), max(x.y, y.y), max(x.z, y.z), max(x.w, y.w));
        public static float4 clamp(float4 x, float4 a, float4 b) => max(a, min(b, x));
        public static float4 saturate(float4 x) => clamp(x, new float4(0f), new float4(1f));
        public static float4 sqrt(float4 v) => new float4(sqrt(v.x), sqrt(v.y), sqrt(v.z), sqrt(v.w));
        public static float4 floor(float4 v) => new float4(floor(v.x), floor(v.y), floor(v.z), floor(v.w));
        public static float4 round(float4 v) => new float4(round(v.x), round(v.y), round(v.z), round(v.w));
        public static float4 sign(float4 v) => new float4(sign(v.x), sign(v.y), sign(v.z), sign(v.w));
        public static float4 sin(float4 v) => new float4(sin(v.x), sin(v.y), sin(v.z), sin(v.w));
        public static float4 cos(float4 v) => new float4(cos(v.x), cos(v.y), cos(v.z), cos(v.w));
        public static float4 pow(float4 x, float4 y) => new float4(pow(x.x, y.x), pow(x.y, y.y), pow(x.z, y.z), pow(x.w, y.w));
        public static float4 radians(float4 v) => new float4(radians(v.x), radians(v.y), radians(v.z), radians(v.w));
        public static float4 degrees(float4 v) => new float4(degrees(v.x), degrees(v.y), degrees(v.z), degrees(v.w));
        public static float4 lerp(float4 x, float4 y, float s) => x + s * (y - x);
        public static float4 lerp(float4 x, float4 y, float4 s) => x + s * (y - x);
        public static float4 remap(float4 a, float4 b, float4 c, float4 d, float4 x) => new float4(remap(a.x, b.x, c.x, d.x, x.x), remap(a.y, b.y, c.y, d.y, x.y), remap(a.z, b.z, c.z, d.z, x.z), remap(a.w, b.w, c.w, d.w, x.w));
        public static float dot(float4 x, float4 y) => x.x * y.x + x.y * y.y + x.z * y.z + x.w * y.w;
        public static float lengthsq(float4 x) => dot(x, x);
        public static float length(float4 x) => sqrt(dot(x, x));
        public static float distance(float4 x, float4 y) => length(y - x);
        public static float distancesq(float4 x, float4 y) => lengthsq(y - x);
        public static float4 normalize(float4 x) => rsqrt(dot(x, x)) * x;
        public static float4 normalizesafe(float4 x, float4 defaultvalue = default)
        {
            float len = dot(x, x);
            return len > (float)1.17549435e-38f ? x * rsqrt(len) : defaultvalue;
        }
        public static float csum(float4 x) => x.x + x.y + x.z + x.w;
        public static float cmin(float4 x) => min(min(min(x.x, x.y), x.z), x.w);
        public static float cmax(float4 x) => max(max(max(x.x, x.y), x.z), x.w);

        public static double3 abs(double3 v) => new double3(abs(v.x), abs(v.y), abs(v.z));
        public static double3 min(double3 x, double3 y) => new double3(min(x.x, y.x), min(x.y, y.y), min(x.z, y.z));
        public static double3 max(double3 x, double3 y) => new double3(max(x.x, y.x), max(x.y, y.y), max(x.z, y.z));
        public static double3 clamp(double3 x, double3 a, double3 b) => max(a, min(b, x));
        public static double3 saturate(double3 x) => clamp(x, new double3((double)0), new double3((double)1));
        public static double3 sqrt(double3 v) => new double3(sqrt(v.x), sqrt(v.y), sqrt(v.z));
        public static double3 floor(double3 v) => new double3(floor(v.x), floor(v.y), floor(v.z));
        public static double3 round(double3 v) => new double3(round(v.x), round(v.y), round(v.z));
        public static double3 sign(double3 v) => new double3(sign(v.x), sign(v.y), sign(v.z));
        public static double3 sin(double3 v) => new double3(sin(v.x), sin(v.y), sin(v.z));
        public static double3 cos(double3 v) => new double3(cos(v.x), cos(v.y), cos(v.z));
        public static double3 pow(double3 x, double3 y) => new double3(pow(x.x, y.x), pow(x.y, y.y), pow(x.z, y.z));
        public static double3 radians(double3 v) => new double3(radians(v.x), radians(v.y), radians(v.z));
        public static double3 degrees(double3 v) => new double3(degrees(v.x), degrees(v.y), degrees(v.z));
        public static double3 lerp(double3 x, double3 y, double s) => x + s * (y - x);
        public static double3 lerp(double3 x, double3 y, double3 s) => x + s * (y - x);
        public static double3 remap(double3 a, double3 b, double3 c, double3 d, double3 x) => new double3(remap(a.x, b.x, c.x, d.x, x.x), remap(a.y, b.y, c.y, d.y, x.y), remap(a.z, b.z, c.z, d.z, x.z));
        public static double dot(double3 x, double3 y) => x.x * y.x + x.y * y.y + x.z * y.z;
        public static double lengthsq(double3 x) => dot(x, x);
        public static double length(double3 x) => sqrt(dot(x, x));
        public static double distance(double3 x, double3 y) => length(y - x);
        public static double distancesq(double3 x, double3 y) => lengthsq(y - x);
        public static double3 normalize(double3 x) => rsqrt(dot(x, x)) * x;
        public static double3 normalizesafe(double3 x, double3 defaultvalue = default)
        {
            double len = dot(x, x);
            return len > (double)1.17549435e-38f ? x * rsqrt(len) : defaultvalue;
        }
        public static double csum(double3 x) => x.x + x.y + x.z;
        public static double cmin(double3 x) => min(min(x.x, x.y), x.z);
        public static double cmax(double3 x) => max(max(x.x, x.y), x.z);

        public static float3 cross(float3 x, float3 y) => new float3(x.y * y.z - x.z * y.y, x.z * y.x - x.x * y.z, x.x * y.y - x.y * y.x);
        public static double3 cross(double3 x, double3 y) => new double3(x.y * y.z - x.z * y.y, x.z * y.x - x.x * y.z, x.x * y.y - x.y * y.x);

        public static bool all(bool2 x) => x.x && x.y;
        public static bool any(bool2 x) => x.x || x.y;
        public static bool all(bool3 x) => x.x && x.y && x.z;
        public static bool any(bool3 x) => x.x || x.y || x.z;
        public static bool all(bool4 x) => x.x && x.y && x.z && x.w;
        public static bool any(bool4 x) => x.x || x.y || x.z || x.w;

        public static float4 mul(float4x4 a, float4 b) => a.c0 * b.x + a.c1 * b.y + a.c2 * b.z + a.c3 * b.w;
        public static float4x4 mul(float4x4 a, float4x4 b) => new float4x4(mul(a, b.c0), mul(a, b.c1), mul(a, b.c2), mul(a, b.c3));
        public static float3 transform(float4x4 a, float3 b) => (a.c0 * b.x + a.c1 * b.y + a.c2 * b.z + a.c3).xyz;
        public static float3 rotate(float4x4 a, float3 b) => (a.c0 * b.x + a.c1 * b.y + a.c2 * b.z).xyz;
        public static float4x4 transpose(float4x4 v) => new float4x4(
            new float4(v.c0.x, v.c1.x, v.c2.x, v.c3.x), new float4(v.c0.y, v.c1.y, v.c2.y, v.c3.y),
            new float4(v.c0.z, v.c1.z, v.c2.z, v.c3.z), new float4(v.c0.w, v.c1.w, v.c2.w, v.c3.w));
    }
}
