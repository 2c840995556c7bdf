/*
 * Builds a video popup with an info-styled header, a render surface whose background shows a
 * texture, and a play icon laid over that surface. Setting PlaceholderTexture, in code or from
 * UXML, applies it as the background at once if it is a RenderTexture or Texture2D. Any other
 * value logs an error during play. The footer's maximize toggle is forwarded through
 * MaximizeButtonPressed, and SetMaximizedState pushes the state back to the footer. Dispose clears
 * subscribers, unhooks from the footer and disposes the footer.
 */
using System;
using _Absorber.AppUI.Builder.Elements.CompoundComponents;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Footer;
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Header;
using _Absorber.AppUI.Utility.Element;
using _Absorber.AppUI.Utility.Style;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Popup;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.UIElements;
using ZLogger;

namespace _Absorber.AppUI.Builder.Elements.PopupMenus
{
    [UxmlElement, AbsLog, UsedImplicitly]
    public partial class VideoWindowMenuElement : GenericPopupMenu<GenericHeader, VideoPlayerFooterElement>, IDisposable
    {
        private static ILogger Logger => _loggerLazy.Value;

        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<VideoWindowMenuElement>);

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated) _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<VideoWindowMenuElement>);
        }

        private Texture _placeholderTexture;
        
        [UxmlAttribute]
        public Texture PlaceholderTexture
        {
            get => _placeholderTexture;
            set
            {
                _placeholderTexture = value;
                // The texture is applied on every set, even when the value has not changed.
                SetVideoTexture();
            }
        }
        
        private readonly Image _playButtonImage;
        private readonly VisualElement _videoTexture;

        public VideoWindowMenuElement()
        {
            this.AddClass(Style_Video.VideoRoot);
            _videoTexture = new VisualElement().SetName("abs-video-render").AddClass(Style_Video.Renderer);
            _playButtonImage = new Image()
                .SetName("abs-video-play-button")
                .AddClass(Style_Video.RendererPlay).AddClass(Sprite_Video_Controls.Video_controlsPlay);
            Header.SetPopupType(PopupMessageType.Info);
            Footer.OnMaximize += OnMaximizeButtonPressed;
            Body.AddChildren(_videoTexture, _playButtonImage);
        }

        public void SetVideoPlayStatus(bool playing)
        {
            // The play icon is hidden while the video plays and shown when it does not.
            _playButtonImage.style.display = playing ? DisplayStyle.None : DisplayStyle.Flex;
        }
        
        private void SetVideoTexture()
        {
            // RenderTexture and Texture2D are matched separately because each goes to its own
            // Background overload. A null value or any other Texture type falls through both
            // checks to the error log.
            if (PlaceholderTexture is RenderTexture texture)
            {
                _videoTexture.Background(texture);
                return;
            }
            
            if (PlaceholderTexture is Texture2D tex)
            {
                _videoTexture.Background(tex);
                return;
            }
            
            // The error is logged only in play mode, so assignments made in the editor stay
            // silent.
            if (Application.isPlaying) Logger.ZLogError($"Invalid Texture set :<");
        }
        
        public void SetMaximizedState(bool isMaximized)
        {
            Footer.SetMaximizeState(isMaximized);
        }
        
        public event System.Action<bool> MaximizeButtonPressed;
        private void OnMaximizeButtonPressed(bool isMaximized)
        {
            MaximizeButtonPressed?.Invoke(isMaximized);
        }
        
        /// <summary>
        /// Clearing the event first drops all outside subscribers. Unhooking the handler means the
        /// footer no longer holds a reference to this element before the footer is disposed.
        /// </summary>
        public void Dispose()
        {
            MaximizeButtonPressed = null;
            Footer.OnMaximize -= OnMaximizeButtonPressed;
            Footer.Dispose();
        }
    }
}
