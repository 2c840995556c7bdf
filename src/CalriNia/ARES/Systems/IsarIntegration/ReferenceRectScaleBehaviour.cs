/*
 * Base for behaviours that size UI against the root canvas. Awake walks up the parents to the
 * nearest root Canvas and keeps its RectTransform. The protected width and height read its rect
 * truncated to integers, and both are -1 before Awake or when no root canvas was found, so
 * subclasses overriding Awake must call base.Awake first.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class ReferenceRectScaleBehaviour : MonoBehaviour
    {
        private RectTransform _referenceTransform = default;

        protected int _referenceHeight => GetReferenceHeight();
        
        protected int _referenceWidth => GetReferenceWidth();
        
        protected virtual void Awake()
        {
            _referenceTransform = GetReferenceTransform(transform);
        }

        private int GetReferenceHeight()
        {
            if (!_referenceTransform)
            {
                return -1;
            }
            
            return (int)_referenceTransform.rect.height;
        }
        
        private int GetReferenceWidth()
        {
            if (!_referenceTransform)
            {
                return -1;
            }
            
            return (int)_referenceTransform.rect.width;
        }
        
        /// <summary>
        /// The search starts at the parent, so a Canvas on this object itself is never used, and it
        /// returns null at the top of the hierarchy.
        /// </summary>
        private RectTransform GetReferenceTransform(Transform targetTransform)
        {
            if (targetTransform.parent)
            {
                var parentCanvas = targetTransform.parent.GetComponent<Canvas>();

                if (parentCanvas && parentCanvas.isRootCanvas)
                {
                    return parentCanvas.transform as RectTransform;
                }
                
                return GetReferenceTransform(targetTransform.parent);
            }

            return null;
        }
    }
}
