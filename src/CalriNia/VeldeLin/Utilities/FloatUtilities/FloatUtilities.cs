using System;
using UnityEngine;

namespace CalriNia.VeldeLin.Utilities.FloatUtilities
{
    public static class FloatUtilities
    {
	    /// <summary>
	    /// Maps a 0..1 value to the nearest of evenly spaced steps. Example: 5 steps give a size of
	    /// 0.25, so 0.6 becomes 2.4 and selects index 2. Values outside 0..1 index out of range.
	    /// </summary>
	    public static float NormalizedToStepValue(this float value, float[] steps)
	    {
		    float stepSize = 1f / (steps.Length - 1);
		    int index = Mathf.RoundToInt(value / stepSize);
		    return steps[index];
	    }

	    public enum System
	    {
		    NonRetardedUnits,
		    ImperialerAbfuck,
		    Millimeter,
		    Metric = NonRetardedUnits,
		    Imperial = ImperialerAbfuck,
	    }

	    /// <summary>
	    /// Returns the float value in a string with the given unit
	    /// </summary>
	    public static string ToUnitString(this float value, string format, System system)
	    {
		    return system switch
		    {
			    System.NonRetardedUnits => ToMetricUnitString(value, format),
			    System.ImperialerAbfuck => ToImperialUnitString(value, format),
			    _                          => throw new ArgumentOutOfRangeException(nameof(system), system, null)
		    };
	    }

	    /// <summary>
	    /// Returns the float value in a string with the given unit
	    /// </summary>
	    public static string ToImperialUnitString(float value, string format)
	    {
		    // Input is in metres. The thresholds are one mile, yard and foot. Anything smaller,
		    // negatives included, is shown in inches.
		    if (value >= 1609.344f)
			    return (value / 1609.344f).ToString(format) + " mi";
		    else if (value >= 0.9144f)
			    return (value / 0.9144f).ToString(format) + " yd";
		    else if (value >= 0.3048f)
			    return (value / 0.3048f).ToString(format) + " ft";
		    else
			    return (value / 0.0254f).ToString(format) + " in";
	    }

	    /// <summary>
	    /// Returns the float value in a string with the given unit
	    /// </summary>
	    public static string ToMetricUnitString(float value, string format)
	    {
		    // Input is in metres. Example: 0.005 with format "0" gives "5 mm".
		    if (value >= 1000)
			    return (value / 1000f).ToString(format) + " km";
		    else if (value >= 1)
			    return value.ToString(format) + " m";
		    else if (value >= 0.01f)
			    return (value * 100).ToString(format) + " cm";
		    else
			    return (value * 1000f).ToString(format) + " mm";
	    }
    }
}
