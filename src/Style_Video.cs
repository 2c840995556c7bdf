using UnityEngine;

/// <summary>
/// Holds sixteen style entries for a video view. They cover its root; the popup header, body and
/// footer classes; the renderer and renderer-play classes; a controls class; toggle and icon roots;
/// and classes for the progress bar, play-pause, mute, volume slider, control, live and maximize.
/// </summary>
public class Style_Video
{
	public static StyleEntry VideoRoot = new StyleEntry
	{
		Class = "video-root",
	};

	public static StyleEntry PopupHeader = new StyleEntry
	{
		Class = "popup-header",
	};

	public static StyleEntry PopupBody = new StyleEntry
	{
		Class = "popup-body",
	};

	public static StyleEntry Renderer = new StyleEntry
	{
		Class = "renderer",
	};

	public static StyleEntry RendererPlay = new StyleEntry
	{
		Class = "renderer-play",
	};

	public static StyleEntry PopupFooter = new StyleEntry
	{
		Class = "popup-footer",
	};

	public static StyleEntry Controls = new StyleEntry
	{
		Class = "controls",
	};

	public static StyleEntry ToggleRoot = new StyleEntry
	{
		Class = "toggle-root",
	};

	public static StyleEntry IconRoot = new StyleEntry
	{
		Class = "icon-root",
	};

	public static StyleEntry ProgressBar = new StyleEntry
	{
		Class = "progress-bar",
	};

	public static StyleEntry PlayPause = new StyleEntry
	{
		Class = "play-pause",
	};

	public static StyleEntry Mute = new StyleEntry
	{
		Class = "mute",
	};

	public static StyleEntry VolumeSlider = new StyleEntry
	{
		Class = "volume-slider",
	};

	/// <summary>
	/// Control is distinct from Controls above: the strings are control and controls, and each is
	/// its own instance.
	/// </summary>
	public static StyleEntry Control = new StyleEntry
	{
		Class = "control",
	};

	public static StyleEntry Live = new StyleEntry
	{
		Class = "live",
	};

	public static StyleEntry Maximize = new StyleEntry
	{
		Class = "maximize",
	};
}
