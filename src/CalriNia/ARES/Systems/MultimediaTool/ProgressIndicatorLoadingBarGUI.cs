/*
 * Sets an Image's fill amount to show progress between 0 and 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.MultimediaTool
{
	public class ProgressIndicatorLoadingBarGUI : MonoBehaviour
	{
		[SerializeField]
		private Image progressBar;

		public void ForceUpdate(float fillAmount, bool isReset)
		{
			// The reset writes 0 first, but the given fillAmount then replaces it within the same
			// call.
			if (isReset)
			{
				progressBar.fillAmount = 0f;
			}
			progressBar.fillAmount = fillAmount;
		}
	}
}
