/*
 * Collects StyleEntry class names for capture controls: screenshot, video, the two galleries and
 * video recording.
 */
using UnityEngine.UIElements;

public class Style_Capture {

	/// <summary>
	/// Field names are the class string in PascalCase, so "capture-video-record" becomes
	/// CaptureVideoRecord.
	/// </summary>
	public static StyleEntry CaptureScreenshot = new StyleEntry { Class = "capture-screenshot" }; 
	public static StyleEntry CaptureVideo = new StyleEntry { Class = "capture-video" }; 
	public static StyleEntry CaptureScreenshotsGallery = new StyleEntry { Class = "capture-screenshots-gallery" }; 
	public static StyleEntry CaptureVideosGallery = new StyleEntry { Class = "capture-videos-gallery" }; 
	public static StyleEntry CaptureVideoRecord = new StyleEntry { Class = "capture-video-record" }; 
}
