using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    /// <summary>
    /// The overlay window on the streaming client's screen: the live picture, its background and the
    /// rectangle in which mouse input on the picture is measured.
    /// </summary>
    public class IsarOverlayWindow : MonoBehaviour
    {
        [SerializeField] private RawImage _preview;
        [SerializeField] private RawImage _previewBackground;
        [SerializeField] private RectTransform _xrImageRect;
        [SerializeField] private GameObject _annotationUi;

        public RawImage PreviewRef => _preview;
        public RawImage Preview_Background_Ref => _previewBackground;
        public RectTransform XrImageRect => _xrImageRect;

        public IsarOverLayWindowFullscreenMode FullscreenMode { get; private set; } = IsarOverLayWindowFullscreenMode.Default;

        public void SetFullScreenMode(IsarOverLayWindowFullscreenMode mode)
        {
            FullscreenMode = mode;
        }

        public void UpdateAnnotationUi(bool isActive)
        {
            if (_annotationUi != null)
            {
                _annotationUi.SetActive(isActive);
            }
        }
    }
}
