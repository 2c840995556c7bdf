/*
 * Publishes three static StyleEntry values whose Class strings name circle-button styles, so
 * callers read these fields instead of typing the strings.
 */
using UnityEngine.UIElements;

public class Style_Buttons_Circles {

	public static StyleEntry Buttons_circlesAdd = new StyleEntry { Class = "buttons_circles-add" }; 
	public static StyleEntry Buttons_circlesInfo = new StyleEntry { Class = "buttons_circles-info" }; 
	public static StyleEntry Buttons_circlesNavigate = new StyleEntry { Class = "buttons_circles-navigate" }; 
}
