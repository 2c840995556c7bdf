/*
 * Provides one static StyleEntry per feedback kind: error, help, info, warning, and an
 * online/offline pair.
 */
using UnityEngine.UIElements;

public class Style_Feedback {

	/// <summary>
	/// Field names join the prefix and the rest in PascalCase: "feedback-error" becomes
	/// FeedbackError.
	/// </summary>
	public static StyleEntry FeedbackError = new StyleEntry { Class = "feedback-error" }; 
	public static StyleEntry FeedbackHelp = new StyleEntry { Class = "feedback-help" }; 
	public static StyleEntry FeedbackInfo = new StyleEntry { Class = "feedback-info" }; 
	public static StyleEntry FeedbackOffline = new StyleEntry { Class = "feedback-offline" }; 
	public static StyleEntry FeedbackOnline = new StyleEntry { Class = "feedback-online" }; 
	public static StyleEntry FeedbackWarning = new StyleEntry { Class = "feedback-warning" }; 
}
