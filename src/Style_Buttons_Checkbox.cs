/*
 * Shares, as static fields, the StyleEntry class names for a checkbox's unchecked and checked
 * looks.
 */
using UnityEngine.UIElements;

public class Style_Buttons_Checkbox {

	public static StyleEntry Buttons_checkboxUnchecked = new StyleEntry { Class = "buttons_checkbox-unchecked" }; 
	public static StyleEntry Buttons_checkboxChecked = new StyleEntry { Class = "buttons_checkbox-checked" }; 
}
