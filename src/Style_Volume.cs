/*
 * Holds four StyleEntry class names for volume levels as static fields.
 */
using UnityEngine.UIElements;

public class Style_Volume {

	public static StyleEntry Volume0 = new StyleEntry { Class = "volume-0" }; 
	/// <summary>
	/// Field names drop every hyphen, so "volume-1-33" becomes Volume133.
	/// </summary>
	public static StyleEntry Volume133 = new StyleEntry { Class = "volume-1-33" }; 
	public static StyleEntry Volume3466 = new StyleEntry { Class = "volume-34-66" }; 
	public static StyleEntry Volume67100 = new StyleEntry { Class = "volume-67-100" }; 
}
