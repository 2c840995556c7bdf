/*
 * A menu item that, when its toggle is switched on, asks the networked scene save-and-load manager
 * to create a ruler for the owning map locatable. Init stores the name, sprite and owner and hooks
 * OnToggle to OnTogglePressed. SetTapePrefab must then be given a prefab, because every press is
 * ignored while none is set. After any handled press the button is told to show Off. _toggleState
 * is only ever set to false, so GetCurrentState returns false every time.
 */
using System;
using _Absorber.Core.AbsorberApp;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using UnityEngine;

using Logger = Microsoft.Extensions.Logging.ILogger;
using Object = UnityEngine.Object;

namespace _Absorber.App.MapLocatables.Components.AssetMenuItem
{
    [AbsLog("")]
    public class MeasureTapeAssetMenuItem : IAssetMenuItem, IKillableComponent
    {
        private UniversalMapLocatable _owner;
        public Action<bool> OnTogglePressed { get; set; }
        public IAssetMenuItem.UpdateButtonEvent OnButtonUpdated { get; set; }
        public string ItemName { get; set; } = "";
        public Sprite ItemSprite { get; set; }

        public bool IsToggleEnabled { get; } = true;

        private bool _toggleState = false;

        private GameObject _tapePrefab;

        
        public void Init(string itemName, Sprite sprite, UniversalMapLocatable owner)
        {
            ItemName = itemName;
            ItemSprite = sprite;
            _owner = owner;
            // Each call to Init adds one more OnToggle handler, so calling Init twice makes a
            // single press run OnToggle twice.
            OnTogglePressed += OnToggle;
        }

        /// <summary>
        /// Only the prefab's GameObject is kept. The constraint means only a MonoBehaviour that
        /// also implements IMeasuringTape can be passed.
        /// </summary>
        public void SetTapePrefab<TTape>(TTape prefab) where TTape : MonoBehaviour, IMeasuringTape
        {
            _tapePrefab = prefab.gameObject;
        }
        
        private void OnToggle(bool state)
        {
            // With no prefab the press ends here, and OnButtonUpdated is not raised either.
            if(_tapePrefab == null)
                return;
            
            _toggleState = false;
            if (state)
            {
                // If the owner has no bridge, an error is logged and the method returns before the
                // button is reset.
                if (!_owner.TryGetMapLocatableComponent(out UniversalNetworkedMapLocatableBridge mapLocatableBridge))
                {
                    Logger.Error(_owner, "Owner did not have a map locatable bridge!");
                    return;
                }

                // The ruler request carries the bridge's Guid and the owner's universal map offset
                // in network form.
                Location offset = _owner.MapCoords.GetUniversalOffset();
                AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.CreateRuler_Rpc(
                    mapLocatableBridge.GetGuid, 
                    offset.ToNetworkLocation() 
                );
            }
            
            // This runs for both true and false presses, so the item behaves as a one-shot action
            // rather than a held toggle.
            OnButtonUpdated?.Invoke(this, IAssetMenuItem.ButtonUpdateValueType.Off);
        }
        
        public bool GetCurrentState()
        {
            return _toggleState;
        }

        #region Logging

        private static Logger Logger => _loggerLazy.Value;
        private static Lazy<Logger> _loggerLazy = new(() => ZLog.GetLogger<MeasureTapeAssetMenuItem>());

        /// <summary>
        /// Unity calls this at SubsystemRegistration, the earliest load stage. A logger that has
        /// already been created is replaced by a fresh lazy one, so the next access builds it
        /// again.
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated) _loggerLazy = new(() => ZLog.GetLogger<MeasureTapeAssetMenuItem>()); //If Not Lazy loaded, then we should re-initiate the log to reflect the changes made in editor values
        }
        #endregion
        
    }
}
