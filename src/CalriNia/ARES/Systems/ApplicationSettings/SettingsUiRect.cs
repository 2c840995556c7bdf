using UnityEngine;

namespace CalriNia.ARES.Systems.ApplicationSettings
{
	/// <summary> Provides editing ability for rects in using for ui elements </summary>
	[RequireComponent(typeof(RectTransform))]
	public class SettingsUiRect : MonoBehaviour
	{
		/// <summary> Current rect width </summary>
		public float Width {
			get { return RectTransform.sizeDelta.x; }
			// Each setter keeps the other dimension and rewrites sizeDelta as a whole.
			protected set
			{
				SetSize(value, Height);
			}
		}

		/// <summary> Current rect height </summary>
		public float Height {
			get { return RectTransform.sizeDelta.y; }
			protected set
			{
				SetSize(Width, value);
			}
		}

		private RectTransform _rect;

		/// <summary>
		/// The lookup is cached, and RequireComponent guarantees a RectTransform is present.
		/// </summary>
		protected RectTransform RectTransform
		{
			get
			{
				if (_rect == null)
				{
					_rect = GetComponent<RectTransform>();
				}
				
				return _rect;
			}
		}

		/// <summary> Detect and returns  highest element one of two by size </summary>
		private float CheckSizeFromGameObject(GameObject testifiedObject, float currentSize)
		{
			var visualizeObjectTransform = testifiedObject?.GetComponent<RectTransform>();

			// Only height (sizeDelta.y) is compared. A child's width never changes the result.
			if (visualizeObjectTransform != null && visualizeObjectTransform.sizeDelta.y > currentSize)
			{
				currentSize = visualizeObjectTransform.sizeDelta.y;
			}

			return currentSize;
		}

		/// <summary>
		/// Set parent container size following its children
		/// </summary>
		public void Initialize(GameObject label, GameObject value)
		{
			// The rect can only grow, because the result is the largest of its own height and the
			// heights of label and value. For example, 30, 45 and 20 give 45.
			var biggestHeight = Height;

			biggestHeight = CheckSizeFromGameObject(label, biggestHeight);
			biggestHeight = CheckSizeFromGameObject(value, biggestHeight);

			Height = biggestHeight;
		}

		private void SetSize(float width, float height)
		{
			RectTransform.sizeDelta = new Vector2(width, height);
		}
	}
}
