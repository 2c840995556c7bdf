/*
 * Holds the two StyleEntry class names for a video's live and offline status.
 */
using UnityEngine.UIElements;

public class Style_Video_Status {

	public static StyleEntry Video_statusLive = new StyleEntry { Class = "video_status-live" }; 
	public static StyleEntry Video_statusOffline = new StyleEntry { Class = "video_status-offline" }; 
}
