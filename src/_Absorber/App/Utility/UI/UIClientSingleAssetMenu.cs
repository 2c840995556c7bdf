/*
 * A list entry for a single map locatable or device, found by parsing the item's name as a numeric
 * id. InitializeBehavior searches map locatables first and devices second. It then hooks the label
 * button's right click and the owner's property updates, and shows the owner's name.
 * KillableDestroy removes these hooks and clears the owner. MoveToMapLocatable pans the active map
 * to the owner, and PlayPauseDevice flips a device's video player. The image, enable/disable and
 * left-click registration members have empty bodies.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Device;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Messages.VideoStream;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using _Absorber.Infrastructure.Visual.Abstractions;
using Microsoft.Extensions.Logging;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;
using Logger = AbsLogAttribute;

namespace _Absorber.App.Utility.UI
{
    [Logger]
    public partial class UIClientSingleAssetMenu : SerializedMonoBehaviour, IKillableComponent, IContentItemBehavior
    {
        [SerializeField]
        private TMP_Text buttonText;

        /// <summary>
        /// An interface-typed field, assigned in the inspector through the Odin serialization this
        /// class inherits.
        /// </summary>
        [SerializeField]
        private IGenericButton labelButton;

        /// <summary>
        /// Right-click callbacks relayed through ItemRightClicked; cleared at the start of every
        /// InitializeBehavior.
        /// </summary>
        [HideInInspector]
        public Action onRightClick;

        /// <summary>
        /// Parsed from the item's Name, for example "1234" gives 1234, and reset to 0 by
        /// KillableDestroy.
        /// </summary>
        private long _identifier;

        private UniversalMapLocatable _owner;

        private DeviceVideoAssetMenuItem _videoPlayer;

        public string Text => buttonText.text;

        public bool IsToggled { get; set; }

        public void SetText(string text)
        {
            if (buttonText == null) return;

            buttonText.text = text;
        }

        public bool IsDevice { get; private set; }

        public void SetImage(Sprite texture)
        {
        }

        public void SetImage(int imageId, Sprite texture)
        {
            SetImage(texture);
        }

        public void Enable()
        {
        }

        public void Disable()
        {
        }

        public void RegisterInteraction(Action<bool> callback)
        {
        }

        public void RegisterRightClickInteraction(Action callback)
        {
            onRightClick += callback;
        }

        public GameObject GameObject => gameObject;
        public Behaviour Behaviour => this;

        public void InitializeBehavior(IContentItemCreationArguments creationArguments)
        {
            onRightClick = null;
            // Null or non-numeric names end initialisation here, before either event is hooked.
            if (!long.TryParse(creationArguments.Name, out _identifier))
            {
                Logger.Error(this, "Invalid name for content!");
                return;
            }

            // Map locatables take precedence; the device manager is consulted only when no
            // locatable has this id.
            if (MonoBehaviourSingleton<MapLocatableManager>.Instance.FindMapLocatableByGuid(_identifier) is
                var locatable && locatable != null)
            {
                _owner = locatable;
                IsDevice = false;
            }
            else
            {
                var device = MonoBehaviourSingleton<DeviceManager>.Instance.GetDeviceByInstanceGuid(_identifier);
                if (device == null)
                {
                    Logger.Error(this, "Invalid GUID provided!");
                    return;
                }

                _owner = device;
                IsDevice = true;

                // Only the device branch looks for a video player component.
                if (_owner.TryGetMapLocatableComponent(out DeviceVideoAssetMenuItem videoPlayer))
                {
                    _videoPlayer = videoPlayer;
                }
            }

            // Both subscriptions made here are removed in KillableDestroy.
            labelButton.OnRightClick += ItemRightClicked;
            SetText(creationArguments.Text ?? creationArguments.Name ?? string.Empty);
            _owner.LocatableProperties.OnPropertiesUpdated += OnOwnerUpdated;
            // Run once immediately so the owner's name property, if present, replaces the text set
            // just above.
            OnOwnerUpdated();
        }

        public void MoveToMapLocatable()
        {
            if (_owner == null)
            {
                Logger.Warning(this, "Attempted to call MoveToMapLocatable on a null locatable!");
                return;
            }

            var location = _owner.MapCoords;
            // Asks the server, through the active map's network RPC, to move smoothly to the
            // owner's coordinates while keeping the current zoom level.
            _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(
                location.Latitude, location.Longitude,
                _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.Current.GetZoomLevel(), true);
        }

        public void PlayPauseDevice()
        {
            if (_owner == null)
            {
                Logger.Warning(this, "Attempted to call PlayPauseDevice on a null locatable!");
                return;
            }

            // Returns when no video player was found at initialisation or the owner no longer has
            // one; otherwise _videoPlayer is refreshed from the owner.
            if (_videoPlayer == null || !_owner.TryGetMapLocatableComponent(out _videoPlayer) || _videoPlayer == null)
            {
                return;
            }

            // Passes the inverse of the current toggle state, so each call flips between play and
            // pause.
            _videoPlayer.OnTogglePressed?.Invoke(!_videoPlayer.IsToggleEnabled);
        }

        private void OnOwnerUpdated()
        {
            if (_owner == null)
                return;

            // The text changes only when the owner carries a non-null name property.
            if (_owner.LocatableProperties.TryGetValueOfProperty<MapLocatableNameProperty>(out var name) &&
                name != null)
            {
                SetText(name.Name);
            }
        }

        /// <summary>
        /// An explicit interface implementation, callable only through an IKillableComponent
        /// reference.
        /// </summary>
        void IKillableComponent.KillableDestroy()
        {
            if (_owner != null)
                _owner.LocatableProperties.OnPropertiesUpdated -= OnOwnerUpdated;

            _owner                =  null;
            _identifier           =  0;
            IsDevice              =  false;
            labelButton.OnRightClick -= ItemRightClicked;
        }

        private void ItemRightClicked()
        {
            onRightClick?.Invoke();
        }
    }
}
