/*
 * Resizes a RectTransform in proportion to the root canvas rect found by the base class, so an
 * item keeps the same share of the screen. The check runs in Awake and again every frame, and
 * sizeDelta is written only when the reference width or height differs from the last applied
 * values.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayContentRelativeScreenSizeHandler : ReferenceRectScaleBehaviour
    {
        [SerializeField] private RectTransform _targetParentForSize = default;
        [SerializeField] private bool _setHeight = true;
        [SerializeField] private bool _setWidth = false;
        [SerializeField] private float _itemHeightRatio = 0.046f;
        [SerializeField] private float _itemWidthRatio = 0.046f;
        
        private int _oldScreenHeight = default;
        private int _oldScreenWidth = default;

        protected override void Awake()
        {
            base.Awake();
            if (!_targetParentForSize)
            {
                // With no target assigned in the inspector, the object's own RectTransform is
                // resized.
                _targetParentForSize = GetComponent<RectTransform>();   
            }
            
            SetItemSize();
        }

        private void SetItemSize()
        {
            if (!_setHeight && !_setWidth)
            {
                return;
            }
            
            if (_referenceHeight < 0 || _referenceWidth < 0)   // early check when handler is initialized fully
            {
                return;
            }
            
            // The cached sizes start at zero, so a reference rect of exactly 0 by 0 never triggers
            // a write.
            if (_oldScreenHeight == _referenceHeight && _oldScreenWidth == _referenceWidth)
            {
                return;
            }
            
            _oldScreenHeight = _referenceHeight;
            _oldScreenWidth = _referenceWidth;
            var targetSizeDelta = _targetParentForSize.sizeDelta;
            
            if (_setHeight)
            {
                // Example: a reference height of 1080 with the default ratio 0.046 gives a height
                // of 49.68.
                targetSizeDelta.y = _referenceHeight * _itemHeightRatio;
            }

            if (_setWidth)
            {
                targetSizeDelta.x = _referenceWidth * _itemWidthRatio;
            }

            _targetParentForSize.sizeDelta = targetSizeDelta;
        }
        
        private void Update()
        {
            SetItemSize();
        }
    }
}
