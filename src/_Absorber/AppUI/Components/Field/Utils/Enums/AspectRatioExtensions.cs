/*
 * Converts AspectRatio values to and from display strings such as "16:10" and to and from float
 * width-to-height ratios. The forward conversions throw for values outside the five known ratios.
 * Both parsers instead fall back to W16H9 for anything they do not recognise.
 */
using System;
using JetBrains.Annotations;

namespace _Absorber.AppUI.Components.Field.Utils.Enums;

[PublicAPI]
public static class AspectRatioExtensions
{
	/// <summary>
	/// Call this as AspectRatioExtensions.ToString(value). With method syntax, the enum's own
	/// parameterless ToString() takes precedence over this extension.
	/// </summary>
	public static string ToString(this AspectRatio aspectRatio)
	{
		return aspectRatio switch
		       {
			       AspectRatio.W16H10 => "16:10",
			       AspectRatio.W16H9  => "16:9",
			       AspectRatio.W4H3   => "4:3",
			       AspectRatio.W1H1   => "1:1",
			       AspectRatio.W3H2   => "3:2",
			       _                  => throw new ArgumentOutOfRangeException(nameof(aspectRatio), aspectRatio, null)
		       };
	}

	/// <summary>
	/// Matching is exact and case-sensitive, so " 16:10", null or any unknown text all return
	/// W16H9.
	/// </summary>
	public static AspectRatio Parse(string aspectRatio)
	{
		return aspectRatio switch
		       {
			       "16:10"        => AspectRatio.W16H10, "16:9" => AspectRatio.W16H9, "4:3" => AspectRatio.W4H3, "1:1" => AspectRatio.W1H1, "3:2" => AspectRatio.W3H2,
			       _ => AspectRatio.W16H9
		       };
	}

	public static float ToRatio(this AspectRatio aspectRatio)
	{
		return aspectRatio switch
		       {
			       AspectRatio.W16H10 => 1.6f, AspectRatio.W16H9 => 16f / 9f, AspectRatio.W4H3 => 4f / 3f, AspectRatio.W1H1 => 1f, AspectRatio.W3H2 => 1.5f,
			       _                  => throw new ArgumentOutOfRangeException(nameof(aspectRatio), aspectRatio, null)
		       };
	}

	/// <summary>
	/// Matches exact float constants only. For example, 1.333f is not equal to 4f / 3f, so it
	/// returns W16H9.
	/// </summary>
	public static AspectRatio Parse(this float aspectRatio)
	{
		return aspectRatio switch
		       {
			       1.6f        => AspectRatio.W16H10, 16f / 9f => AspectRatio.W16H9, 4f / 3f => AspectRatio.W4H3, 1f => AspectRatio.W1H1, 1.5f => AspectRatio.W3H2,
			       _ => AspectRatio.W16H9
		       };
	}
}
