// Stand-in for MRTK's Microsoft.MixedReality.Toolkit.UX.RectTransformColliderFitter: fits a BoxCollider to a RectTransform when enabled.
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UX
{
    public class RectTransformColliderFitter : MonoBehaviour
    {
        [SerializeField]
        private BoxCollider thisCollider;

        [SerializeField]
        private Vector2 padding = Vector2.zero;

        /// <summary>
        /// The collider is fitted only on enable in this stub, unlike MRTK's fitter, which also
        /// refits it when the rect's size changes.
        /// </summary>
        protected virtual void OnEnable()
        {
            if (thisCollider == null)
            {
                thisCollider = GetComponent<BoxCollider>();
            }

            if (thisCollider != null && transform is RectTransform rectTransform)
            {
                Rect rect = rectTransform.rect;
                thisCollider.size = new Vector3(rect.width + padding.x, rect.height + padding.y, thisCollider.size.z);
                thisCollider.center = new Vector3(rect.center.x, rect.center.y, thisCollider.center.z);
            }
        }
    }
}
