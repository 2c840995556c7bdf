/*
 * UI version of the ruler: it stretches a line image to the current scale, narrowing it as
 * SetRelativeDistance nears 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace _Absorber.App.Ruler
{
    public class UIRuler : RulerBase
    {
        [SerializeField]
        private Image lineImage;
        [SerializeField]
        private float defaultMinIndicatorWidth;
        [SerializeField]
        private float defaultMaxIndicatorWidth;

        private RectTransform rect;
        private float relativeDistance;

        protected override void Awake()
        {
            base.Awake();
            rect = lineImage.rectTransform;
        }

        public void SetRelativeDistance(float value)
        {
            relativeDistance = value;
        }

        protected override void UpdateVisual(float scale)
        {
            // Lerp clamps t to 0..1: with max 200, min 100, distance 0.5 and scale 0.1, the width
            // is 0.1 x 150 = 15.
            float width = scale * Mathf.Lerp(defaultMaxIndicatorWidth, defaultMinIndicatorWidth, relativeDistance);
            rect.sizeDelta = new Vector2(width, rect.sizeDelta.y);
        }
    }
}
