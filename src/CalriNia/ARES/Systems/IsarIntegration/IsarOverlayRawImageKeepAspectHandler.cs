/*
 * Sizes a RawImage from its parent's size and a fixed aspect ratio. It recomputes when the root
 * canvas rect found by the base class changes size or when Rerender has been requested, checking
 * in Awake and every frame.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayRawImageKeepAspectHandler : ReferenceRectScaleBehaviour
    {
        [SerializeField] [Range(1, 50)] private int _aspectX = 1;
        [SerializeField] [Range(1, 50)] private int _aspectY = 1;
        [SerializeField] private float _ratio = 1f;
        [SerializeField] private RawImage _image = default;
        [SerializeField] private RectTransform _parent = default;
        
        private int _screenWidth = default;
        private int _screenHeight = default;
        private bool _recalculate = false;
        
        public int AspectX => _aspectX;
        public int AspectY => _aspectY;

        protected override void Awake()
        {
            base.Awake();
            SetImageSize();
        }
        
        private void Update()
        {
            SetImageSize();
        }

        private void SetImageSize()
        {
            if (_referenceHeight < 0 || _referenceWidth < 0)   // early check when handler is initialized fully
            {
                return;
            }
            
            // Without a size change or a pending Rerender the image keeps its current size, so a
            // change to the parent alone needs Rerender.
            if (_referenceHeight == _screenHeight && _screenWidth == _referenceWidth && !_recalculate)
            {
                return;
            }
            
            _recalculate = false;

            _image.rectTransform.sizeDelta = GetAspectSize();
        }

        public Vector2 GetAspectSize()
        {
            // Calling this also records the current reference size, so a public call resets the
            // change check.
            _screenHeight = _referenceHeight;
            _screenWidth = _referenceWidth;

            var canvasSize = _parent.sizeDelta;
            // Example: a parent of 800 by 600 with aspect 16:9 gives newX = 800 * 16 / 9 ≈ 1422.2
            // and newY = 800, so the height equals the longer parent side before both are scaled
            // by _ratio.
            var newX = (canvasSize.x > canvasSize.y ? canvasSize.x : canvasSize.y) * _aspectX / _aspectY;
            var newY = newX * _aspectY / _aspectX;

            return new Vector2(newX * _ratio, newY * _ratio);
        }

        public void Rerender()
        {
            _recalculate = true;
        }
    }
}
