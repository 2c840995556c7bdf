/*
 * Gathers the StyleEntry class names for a dropdown button's closed and open looks and for its
 * left and right input sides.
 */
using UnityEngine.UIElements;

public class Style_Buttons_Dropdown {

	public static StyleEntry Buttons_dropdownClosed = new StyleEntry { Class = "buttons_dropdown-closed" }; 
	public static StyleEntry Buttons_dropdownOpen = new StyleEntry { Class = "buttons_dropdown-open" }; 
	public static StyleEntry Buttons_dropdownInputLeft = new StyleEntry { Class = "buttons_dropdown-input-left" }; 
	public static StyleEntry Buttons_dropdownInputRight = new StyleEntry { Class = "buttons_dropdown-input-right" }; 
	/// <summary>
	/// Only the closed look has a right-to-left entry, marked by the -rtl suffix on its class name.
	/// </summary>
	public static StyleEntry Buttons_dropdownClosedRtl = new StyleEntry { Class = "buttons_dropdown-closed-rtl" }; 
}
