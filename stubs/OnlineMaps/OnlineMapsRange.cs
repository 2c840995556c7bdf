// Stand-in for Infinity Code Online Maps' OnlineMapsRange (map plug-in): a min/max range, optionally limited.
using System;

[Serializable]
public class OnlineMapsRange
{
    public float min;
    public float max;
    public float minLimit;
    public float maxLimit;

    public OnlineMapsRange(float min, float max, float minLimit = float.MinValue, float maxLimit = float.MaxValue)
    {
        this.minLimit = minLimit;
        this.maxLimit = maxLimit;
        this.min = Math.Max(min, minLimit);
        this.max = Math.Min(max, maxLimit);
    }

    public float CheckAndFix(float value) => Math.Clamp(value, min, max);

    public bool InRange(float value) => value >= min && value <= max;
}
