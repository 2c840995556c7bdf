/*
 * Resizes its own RectTransform each time it is enabled so its height fits the dropdown's visible
 * items. The height is one item's height times the visible count, plus a margin of 3 units for
 * each gap between and around the items.
 */
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using UnityEngine;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	public class DropdownBackgroundFitter : MonoBehaviour
	{
		[SerializeField]
		private RectTransform _dropdownItem;
		
		[SerializeField]
		private ScrollableList _scrollableList;

		private RectTransform _rectTransform => GetComponent<RectTransform>();

		private void OnEnable()
		{
			var itemHeight = _dropdownItem.rect.height;
			float visibleRegionHeight = _scrollableList.VisibleItemCount;
			
			// Add offset relative to the visible item count
			var offset = (visibleRegionHeight + 1f) * 3f;
			
			// Example: 4 visible items of height 40 give 160 + (4 + 1) * 3 = 175. The existing
			// width is kept unchanged.
			var height = itemHeight * visibleRegionHeight + offset;
			var width = _rectTransform.sizeDelta.x;
			_rectTransform.sizeDelta = new Vector2(width, height);
		}
	}
}
