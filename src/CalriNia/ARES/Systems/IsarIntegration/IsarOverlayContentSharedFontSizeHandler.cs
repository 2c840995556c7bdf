/*
 * Copies the font size of a target text onto its own text in Awake and every frame, so the two
 * labels stay the same size.
 */
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayContentSharedFontSizeHandler : MonoBehaviour
    {
        [SerializeField] private TMP_Text _ownText = default;
        [SerializeField] private TMP_Text _targetText = default;
        private const float _TOLERANCE = 0.0001f;

        private void Awake()
        {
            SetFontSize();
        }
        
        private void SetFontSize()
        {
            var difference = System.Math.Abs(_ownText.fontSize - _targetText.fontSize);

            // Sizes within 0.0001 count as equal, which avoids rewriting the value on float noise.
            if (difference < _TOLERANCE)
            {
                return;
            }
            
            _ownText.fontSize = _targetText.fontSize;
        }

        private void Update()
        {
            SetFontSize();
        }
    }
}
