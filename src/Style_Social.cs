/*
 * Gives each social toggle (avatar, laser and microphone) an off and an on StyleEntry, six static
 * fields in all.
 */
using UnityEngine.UIElements;

public class Style_Social {

	/// <summary>
	/// Off comes before on in each pair, and the suffix alone tells the two states apart.
	/// </summary>
	public static StyleEntry SocialAvatarOff = new StyleEntry { Class = "social-avatar-off" }; 
	public static StyleEntry SocialAvatarOn = new StyleEntry { Class = "social-avatar-on" }; 
	public static StyleEntry SocialLaserOff = new StyleEntry { Class = "social-laser-off" }; 
	public static StyleEntry SocialLaserOn = new StyleEntry { Class = "social-laser-on" }; 
	public static StyleEntry SocialMicrophoneOff = new StyleEntry { Class = "social-microphone-off" }; 
	public static StyleEntry SocialMicrophoneOn = new StyleEntry { Class = "social-microphone-on" }; 
}
