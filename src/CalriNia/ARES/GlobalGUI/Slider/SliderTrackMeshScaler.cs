/*
 * Sets this transform's x and y scale to the width and height of a parent RectTransform every
 * frame, in the editor as well; in play mode it removes itself unless runtime is set.
 */
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.Slider
{
	[ExecuteAlways]
	public class SliderTrackMeshScaler : MonoBehaviour
	{
		[SerializeField] private RectTransform parentRect;
		public bool runtime = false;

		private void Update()
		{
			if (Application.isPlaying && !runtime)
			{
				Destroy(this);
				return;
			}
			
			if (!parentRect)
				parentRect = GetComponentInParent<RectTransform>();
			
			Rect rect = parentRect.rect;
			transform.localScale = new Vector3(rect.width, rect.height, transform.localScale.z);

		}
	}
}
