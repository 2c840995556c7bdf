/*
 * Collects one StyleEntry class name per view mode: first-person, third-person, street, video and
 * scenario scripter views.
 */
using UnityEngine.UIElements;

public class Style_Views {

	/// <summary>
	/// Every class here ends in -view, so each field name repeats View after the Views prefix.
	/// </summary>
	public static StyleEntry ViewsFirstPersonView = new StyleEntry { Class = "views-first-person-view" }; 
	public static StyleEntry ViewsScenarioScripterView = new StyleEntry { Class = "views-scenario-scripter-view" }; 
	public static StyleEntry ViewsStreetView = new StyleEntry { Class = "views-street-view" }; 
	public static StyleEntry ViewsThirdPersonView = new StyleEntry { Class = "views-third-person-view" }; 
	public static StyleEntry ViewsVideoView = new StyleEntry { Class = "views-video-view" }; 
}
