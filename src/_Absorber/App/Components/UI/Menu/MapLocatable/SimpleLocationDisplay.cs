/*
 * Shows latitude, longitude, altitude and heading for the closest UniversalMapLocatable found
 * through GetComponentInParent, refreshing four text fields every frame. The owner is found on
 * enable and when the component is taken from a pool, and cleared on disable and pool release.
 * Update does nothing while no owner is set.
 */
using System;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using TMPro;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.MapLocatable
{
    [AbsLog("")]
    public class SimpleLocationDisplay : MonoBehaviour, IKillableComponent
    {
        #region Logging Data

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<SimpleLocationDisplay>);

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<SimpleLocationDisplay>);
        }

        #endregion

        [SerializeField]
        private TMP_Text latDisplay;

        [SerializeField]
        private TMP_Text lonDisplay;

        [SerializeField]
        private TMP_Text altDisplay;

        [SerializeField]
        private TMP_Text headDisplay;

        private UniversalMapLocatable _owner;

        public void OnEnable()
        {
            // Searches only when no owner is cached. Passing true lets GetComponentInParent also
            // match inactive parents, as well as this object itself.
            if (_owner == null)
            {
                _owner = GetComponentInParent<UniversalMapLocatable>(true);
            }
        }

        public void OnDisable()
        {
            _owner = null;
        }

        #region Pooling Methods

        void IKillableComponent.KillableStart()
        {
            _owner = GetComponentInParent<UniversalMapLocatable>(true);
        }

        void IKillableComponent.KillableDestroy()
        {
            _owner = null;
        }

        #endregion

        public void Update()
        {
            if (_owner == null)
            {
                return;
            }

            Location location = _owner.MapCoords;
            // G9 keeps up to nine significant digits of each coordinate. Altitude is shown to one
            // decimal place with a metre suffix.
            latDisplay.text = $"{location.Latitude:G9}";
            lonDisplay.text = $"{location.Longitude:G9}";
            altDisplay.text = $"{location.Altitude:F1} m";

            // The model's forward direction is converted into the active map's local space and
            // flattened onto its horizontal plane. The yaw of that direction is the heading in
            // degrees, from 0 up to 360, measured clockwise from the map's +Z axis. For example,
            // forward along the map's +X axis displays 90.0.
            var dir = _owner.RenderModel.transform.forward;
            var degrees = ActiveMap.Current.transform.InverseTransformDirection(dir);
            degrees.y = 0;
            var euler = Quaternion.LookRotation(degrees, Vector3.up);
            headDisplay.text = $"{euler.eulerAngles.y:F1}";
        }
    }
}
