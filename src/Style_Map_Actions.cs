/*
 * Lists the StyleEntry class names for the map action buttons, with one public static field per
 * entry, so code that styles an action refers to a field rather than retyping the class string.
 */
using UnityEngine.UIElements;

public class Style_Map_Actions {

	/// <summary>
	/// Each field name keeps the underscore before the first hyphen and PascalCases the rest, so
	/// "map_actions-line-of-sight" becomes Map_actionsLineOfSight.
	/// </summary>
	public static StyleEntry Map_actionsCompass = new StyleEntry { Class = "map_actions-compass" }; 
	public static StyleEntry Map_actionsFlood = new StyleEntry { Class = "map_actions-flood" }; 
	public static StyleEntry Map_actionsFollow = new StyleEntry { Class = "map_actions-follow" }; 
	public static StyleEntry Map_actionsLineOfSight = new StyleEntry { Class = "map_actions-line-of-sight" }; 
	public static StyleEntry Map_actionsMeasure = new StyleEntry { Class = "map_actions-measure" }; 
	public static StyleEntry Map_actionsPaint = new StyleEntry { Class = "map_actions-paint" }; 
	public static StyleEntry Map_actionsProject = new StyleEntry { Class = "map_actions-project" }; 
	public static StyleEntry Map_actionsRadius = new StyleEntry { Class = "map_actions-radius" }; 
	public static StyleEntry Map_actionsSimulation = new StyleEntry { Class = "map_actions-simulation" }; 
	public static StyleEntry Map_actionsWeather = new StyleEntry { Class = "map_actions-weather" }; 
	public static StyleEntry Map_actionsRss = new StyleEntry { Class = "map_actions-rss" }; 
	public static StyleEntry Map_actionsSettings = new StyleEntry { Class = "map_actions-settings" }; 
	/// <summary>
	/// The zoom bar has two entries, in and out, while every other action here has one.
	/// </summary>
	public static StyleEntry Map_actionsZoomBarIn = new StyleEntry { Class = "map_actions-zoom-bar-in" }; 
	public static StyleEntry Map_actionsZoomBarOut = new StyleEntry { Class = "map_actions-zoom-bar-out" }; 
}
