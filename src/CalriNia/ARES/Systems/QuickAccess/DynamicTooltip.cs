using Cysharp.Threading.Tasks;
using System.Threading;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.QuickAccess
{
    /// <summary>
    /// An UI spanning component, that can scale itself to the given content.
    /// </summary>
    [SelectionBase]
    public class DynamicTooltip : MonoBehaviour
    {
        [SerializeField] private TMP_Text _textMeshPro;
        [SerializeField] private Vector2 _minMaxWidthRange = new Vector2(80.0f, 200.0f);
        [SerializeField] private Vector2 _minMaxHeightRange = new Vector2(20.0f, 100.0f);

        [SerializeField] private RectTransform _backgroundRectTransform = default;

        [SerializeField] private float _baseOffset;
        [SerializeField] private float _baseHeight;

        [SerializeField] private bool _enableVerboseLogging = false;

        private void Awake()
        {
            if (_backgroundRectTransform == null)
            {
                Debug.LogError($"No background RectTransform defined for this DynamicTooltip \"{base.name}\"..", base.gameObject);
                return;
            }
            // Capture the background's designed vertical position and height once, so every later
            // resize is measured from the layout as built rather than from the previous resize.
            _baseOffset = _backgroundRectTransform.anchoredPosition.y;
            _baseHeight = _backgroundRectTransform.sizeDelta.y;
        }

        /// <summary>
        /// The Unity event system should call this method, when the Value of any
        /// field has changed. This method updates the RectTransform component, so
        /// the dialog has a dynamic size..
        /// </summary>
        public void UpdateRect()
        {
            UpdateRectAsync();
        }

        /// <summary>
        /// Fire-and-forget. It is cancelled only when the text object is destroyed, and in that
        /// case the background keeps its current size.
        /// </summary>
        private async void UpdateRectAsync()
        {
            _textMeshPro.ForceMeshUpdate();
            CancellationToken cancellationToken = _textMeshPro.GetCancellationTokenOnDestroy();
            try
            {
                // An inactive text may report a stale preferred size. So this waits until the text
                // is active and the frame has finished, then reads the size. If the text never
                // becomes active, the update stays pending.
                await UniTask.WaitUntil(() => _textMeshPro.gameObject.activeInHierarchy, PlayerLoopTiming.Update, cancellationToken);
                await UniTask.WaitForEndOfFrame(_textMeshPro, cancellationToken);
            }
            catch (System.OperationCanceledException)
            {
                Debug.LogWarning("[DynamicTooltip] UI Rect update was cancelled..");
                return;
            }

            float width = _textMeshPro.preferredWidth;
            float height = _textMeshPro.preferredHeight;

            // Test if the width or Height property is greater than the maximum value, that
            // is allowed for this dialog, and output a warning to the user, if so..
            if (width > _minMaxWidthRange.y || height > _minMaxHeightRange.y)
            {
                if (_enableVerboseLogging)
                {
                    Debug.LogWarning($"[DynamicTooltip] The given Texts preferred size is bigger than the defined bounds on the DynamicTooltip \"{this.name}\" allows..", this.gameObject);
                }
                _textMeshPro.overflowMode = TextOverflowModes.Ellipsis;
            }

            // Clamp the preferred size of the Text to the range this dialog supports..
            float clampedWidth = Mathf.Max(Mathf.Min(width, _minMaxWidthRange.y), _minMaxWidthRange.x);
            float clampedHeight = Mathf.Max(Mathf.Min(height, _minMaxHeightRange.y), _minMaxHeightRange.x);

            _backgroundRectTransform.sizeDelta = new Vector2(clampedWidth, clampedHeight);
            // Shifts the centre by half the height change. With base offset 10, base height 20 and
            // clamped height 40, the result is 10 - 10 + 20 = 20, so with a centred pivot the
            // lower edge stays put and the box grows upward.
            float offset = _baseOffset - (_baseHeight * 0.5f) + (clampedHeight * 0.5f);
            _backgroundRectTransform.anchoredPosition = new Vector2(_backgroundRectTransform.anchoredPosition.x, offset);
        }
    }
}
