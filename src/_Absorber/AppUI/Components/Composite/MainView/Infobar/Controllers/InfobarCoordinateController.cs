/*
 * Shows the infobar's current map location in a CoordinatesFeedback element. OnSerialize keeps the
 * element only if it is a CoordinatesFeedback. Bind finds the nearest ancestor InfobarController,
 * subscribes to LocationChanged and immediately pushes the current Location, so the label is
 * correct before the next change. Unbind unsubscribes and drops the reference.
 */
using _Absorber.AppUI.Components.Feedbacks.Label.Coordinates;
using Ulink.Runtime;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Components.Composite.MainView.Infobar.Controllers
{
    public class InfobarCoordinateController : IUlinkController
    {
        private InfobarController _infobarController;
        private CoordinatesFeedback _coordinatesFeedback;
        public bool RuntimeOnly { get; }
        public void OnSerialize(VisualElement element)
        {
            if (element is CoordinatesFeedback coordinatesFeedback)
            {
                _coordinatesFeedback = coordinatesFeedback;
            }
        }

        public void Bind()
        {
            if (_coordinatesFeedback == null)
                return;
            
            // This relies on the ancestor's OnSerialize having stored its InfobarController in
            // userData; if none is found, no handler is attached and the label is not updated.
            _infobarController = InfobarController.GetParentInfobarController(_coordinatesFeedback);
            
            if (_infobarController != null)
            {
                _infobarController.LocationChanged += OnLocationChanged;
                OnLocationChanged(_infobarController.Location);
            }
        }

        public void Unbind()
        {
            if (_infobarController == null)
                return;
            
            _infobarController.LocationChanged -= OnLocationChanged;
            _infobarController = null;
        }

        private void OnLocationChanged(Core.Network.Primatives.NetworkLocation location)
        {
            if (_coordinatesFeedback != null)
            {
                _coordinatesFeedback.MapLocation = location;
            }
        }
    }
}
