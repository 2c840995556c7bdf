/*
 * Holds StyleEntry class names for video player controls: expand and shrink, play and pause.
 */
using UnityEngine.UIElements;

public class Style_Video_Controls {

	/// <summary>
	/// Fields run in alphabetical order of class name, which splits the expand/shrink and
	/// play/pause pairs.
	/// </summary>
	public static StyleEntry Video_controlsExpand = new StyleEntry { Class = "video_controls-expand" }; 
	public static StyleEntry Video_controlsPause = new StyleEntry { Class = "video_controls-pause" }; 
	public static StyleEntry Video_controlsPlay = new StyleEntry { Class = "video_controls-play" }; 
	public static StyleEntry Video_controlsShrink = new StyleEntry { Class = "video_controls-shrink" }; 
}
