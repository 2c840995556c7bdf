/*
 * Adds a drone command menu to a device: on Awake it builds four reusable yes/no confirmation
 * popups and four buttons (Hold, RTL, Land, Takeoff), lays the buttons out with the
 * GridObjectCollection and subscribes to sensor-state changes. A button press only opens its
 * popup; confirming sends the matching request to the owning UnityDevice, closes all popups and,
 * except for takeoff, resets the pinned ghost. Button availability follows the sensor state read
 * from a DeviceSensorStateMessageReceiver. That receiver is fetched only once the owner raises
 * OnFullyBuilt, so state events before then are ignored.
 */
using System.Collections.Generic;
using _Absorber.Core.Devices.Messages;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Infrastructure.Popup;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Request;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.SensorState;
using _Absorber.Infrastructure.Visual.Abstractions;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace _Absorber.MRTK2App.Drones
{
    /// <summary>
    /// Buttons are instantiated as children of this object, so the required GridObjectCollection
    /// lays them out once Awake calls UpdateCollection after adding all four.
    /// </summary>
    [RequireComponent(typeof(GridObjectCollection))]
    public class DroneOptionsMenu : MonoBehaviour
    {
        /// <summary>
        /// The prefab must carry a component implementing IGenericButton; each of the four buttons
        /// is a copy of it parented to this object.
        /// </summary>
        [SerializeField] private GameObject _genericButtonPrefab;
        [SerializeField] private Sprite _holdIcon;
        [SerializeField] private Sprite _rtlIcon;
        [SerializeField] private Sprite _landIcon;
        [SerializeField] private Sprite _takeOff;
        [System.Serializable] public struct ButtonDetails
        {
            public string Name;
            public Sprite Icon;
        }
        
        /// <summary>
        /// Keys "Hold", "RTL", "Land" and "Takeoff" are added in Awake and read back by the same
        /// literal strings in OnSensorStateChange; a key renamed in only one place throws
        /// KeyNotFoundException, and adding the same key twice throws.
        /// </summary>
        private readonly Dictionary<string, IGenericButton> _buttonDictionary = new();
        
        private UnityDevice _owner;
        private AbsorberEventHandler _eventHandler;
        /// <summary>
        /// Stays null until the owner reports it is fully built; until then OnSensorStateChange
        /// returns without touching the buttons.
        /// </summary>
        private DeviceSensorStateMessageReceiver _receiver;
        /// <summary>
        /// Added to the device's current altitude rather than used as an absolute target.
        /// </summary>
        private const float takeoffAlt = 10f;

        private IPopupData _takeoffData;
        private IPopupData _landingData;
        private IPopupData _holdData;
        private IPopupData _rtlData;

        private void Awake()
        {
            // Must resolve: Awake ends by subscribing to its OnFullyBuilt event, and every request
            // method goes through it.
            _owner = GetComponentInParent<UnityDevice>();

            // Each popup's OK action runs the matching request method; the popups are built once
            // here and reused on every button press.
            _takeoffData = new MessagePopup()
                .SetContent("Take off?")
                .PerformOnOk(TakeOff)
                .SetCancelButton("No", false)
                .SetOkButton("Yes");
            _holdData = new MessagePopup()
                .SetContent("Hold?")
                .PerformOnOk(Hold)
                .SetCancelButton("No", false)
                .SetOkButton("Yes");
            _rtlData = new MessagePopup()
                .SetContent("RTL?")
                .PerformOnOk(RTL)
                .SetCancelButton("No", false)
                .SetOkButton("Yes");
            _landingData = new MessagePopup()
                .SetContent("Land?")
                .PerformOnOk(Land)
                .SetCancelButton("No", false)
                .SetOkButton("Yes");
            
            // create new buttons
            var holdButton = Instantiate(_genericButtonPrefab, transform)
                .GetComponent<IGenericButton>();
            // The click argument is ignored; a click only opens the confirmation popup, and the
            // request is sent only if the user confirms.
            holdButton.OnButtonClick += _ => CallHold();
            holdButton.SetText("Hold");
            holdButton.SetImage( _holdIcon);
            _buttonDictionary.Add("Hold", holdButton);

            var rtlButton = Instantiate(_genericButtonPrefab, transform)
                .GetComponent<IGenericButton>();
            rtlButton.OnButtonClick += _ => CallRTL();
            rtlButton.SetImage(_rtlIcon);
            rtlButton.SetText("RTL");
            _buttonDictionary.Add("RTL", rtlButton);

            var landButton = Instantiate(_genericButtonPrefab, transform)
                .GetComponent<IGenericButton>();
            landButton.OnButtonClick += _ => CallLand();
            landButton.SetImage(_landIcon);
            landButton.SetText("Land");
            _buttonDictionary.Add("Land", landButton);

            var takeOffButton = Instantiate(_genericButtonPrefab, transform)
                .GetComponent<IGenericButton>();
            takeOffButton.OnButtonClick += _ => CallTakeOff();
            takeOffButton.SetImage(_takeOff);
            takeOffButton.SetText("Takeoff");
            _buttonDictionary.Add("Takeoff", takeOffButton);
            
            // re-orient
            GetComponent<GridObjectCollection>().UpdateCollection();

            _eventHandler = GetComponentInParent<AbsorberEventHandler>();
            _eventHandler
                .SubscribeToEvent(_Absorber.Core.Events.EventType.SensorStateChange, OnSensorStateChange);

            // The initial button state is applied only after the owner is fully built, because the
            // receiver is looked up in its children at that point.
            _owner.OnFullyBuilt += Owner_OnFullyBuilt;
        }

        private void OnDestroy()
        {
            // The null-conditional covers an object with no AbsorberEventHandler above it.
            _eventHandler?
                .UnsubscribeToEvent(_Absorber.Core.Events.EventType.SensorStateChange, OnSensorStateChange);
        }

        private void Owner_OnFullyBuilt()
        {
            _receiver = _owner.GetComponentInChildren<DeviceSensorStateMessageReceiver>();
            // Passes null because the handler never reads its argument; this applies the current
            // sensor state at once instead of waiting for the next event.
            OnSensorStateChange(null);
        }

        private void TakeOff()
        {
            // Example: with the device at altitude 120, the request asks for 120 + 10 = 130.
            _owner.SendTakeoffRequest(_owner.MapCoords.Altitude + takeoffAlt);
            DisableConfirmationMenu();
        }

        private void CallTakeOff()
        {
            _takeoffData.Show();
        }

        private void CallHold()
        {
            _holdData.Show();
        }

        private void CallRTL()
        {
            _rtlData.Show();
        }

        private void CallLand()
        {
            _landingData.Show();
        }

        private void Land()
        {
            // Lands at the device's current map coordinates.
            _owner.SendLandRequest(_owner.MapCoords, true);
            DisableConfirmationMenu();
            ResetGhost();
        }

        private void Hold()
        {
            _owner.SendHoldRequest();
            DisableConfirmationMenu();
            ResetGhost();
        }
        
        private void RTL()
        {
            _owner.SendRTLRequest();
            DisableConfirmationMenu();
            // Besides the request, RTL also fires the Hide event, using a fresh lookup of the
            // parent handler.
            GetComponentInParent<AbsorberEventHandler>()
                .InvokeEvent(_Absorber.Core.Events.EventType.Hide);
            ResetGhost();
        }

        private void ResetGhost()
        {
            // The ghost is optional; devices without a DevicePinnedGhost child skip the reset.
            var ghost = _owner.GetComponentInChildren<Ghost.DevicePinnedGhost>();
            if (ghost != null)
            {
                ghost.ResetGhost(true);
            }
        }

        /// <summary>
        /// Closes all four popups, not only the confirmed one, so no other confirmation stays open
        /// after a request is sent.
        /// </summary>
        private void DisableConfirmationMenu()
        {
            _takeoffData.Close();
            _holdData.Close();
            _landingData.Close();
            _rtlData.Close();
        }
        
        private void OnSensorStateChange(AbsorberEventData e)
        {
            if (_receiver == null) return;
            // In Standby only Takeoff is usable; any other state enables RTL, Land and Hold and
            // disables Takeoff.
            if (_receiver.SensorState == _Absorber.Core.Devices.Messages.MessageStructs.State.Standby)
            {
                _buttonDictionary["Takeoff"].Enable();
                _buttonDictionary["RTL"].Disable();
                _buttonDictionary["Land"].Disable();
                _buttonDictionary["Hold"].Disable();
            }
            else
            {
                _buttonDictionary["Takeoff"].Disable();
                _buttonDictionary["RTL"].Enable();
                _buttonDictionary["Land"].Enable();
                _buttonDictionary["Hold"].Enable();
            }
        }
    }
}
