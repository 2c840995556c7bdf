/*
 * Mirrors the infobar's camera zoom and height into a ViewportFeedback element. OnSerialize keeps
 * the element only if it is a ViewportFeedback, and Bind locates the nearest ancestor
 * InfobarController through its userData. Each of the two values is subscribed and then pushed
 * once with its current value, so the display starts in sync. Unbind removes both handlers and
 * clears the controller reference, so a second Unbind does nothing.
 */
using _Absorber.AppUI.Components.Feedbacks.Label.Viewport;
using Ulink.Runtime;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Composite.MainView.Infobar.Controllers
{
    public class InfobarViewportController : IUlinkController
    {
        private InfobarController _infobarController;
        private ViewportFeedback _viewportFeedback;
        public bool RuntimeOnly { get; }
        public void OnSerialize(VisualElement element)
        {
            if (element is ViewportFeedback viewportFeedback)
            {
                _viewportFeedback = viewportFeedback;
            }
        }

        public void Bind()
        {
            if (_viewportFeedback == null)
                return;
            
            _infobarController = InfobarController.GetParentInfobarController(_viewportFeedback);
            
            if (_infobarController != null)
            {
                _infobarController.CameraZoomChanged += OnZoomChanged;
                OnZoomChanged(_infobarController.CameraZoom);
                
                _infobarController.CameraHeightChanged += OnHeightChanged;
                OnHeightChanged(_infobarController.CameraHeight);
            }
        }

        public void Unbind()
        {
            // Returns early when Bind found no ancestor controller, because no handlers were
            // attached.
            if (_infobarController == null)
                return;
            
            _infobarController.CameraZoomChanged -= OnZoomChanged;
            _infobarController.CameraHeightChanged -= OnHeightChanged;
            _infobarController = null;
        }

        private void OnZoomChanged(float zoom)
        {
            if (_viewportFeedback != null)
            {
                _viewportFeedback.CameraZoom = zoom;
            }
        }

        private void OnHeightChanged(float height)
        {
            if (_viewportFeedback != null)
            {
                _viewportFeedback.CameraHeight = height;
            }
        }
    }
}
