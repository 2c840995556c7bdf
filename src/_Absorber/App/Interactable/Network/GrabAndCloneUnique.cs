/*
 * Allows only one live clone at a time. When the base class reports a built locatable, its
 * UniversalMapLocatable becomes the owner, and a flag blocks further grabs until that locatable is
 * killed. A blocked grab is ended at once, and a popup asks whether to remove the existing clone.
 * Confirming asks the MapLocatableManager to destroy it.
 */
using System;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Popup;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using Absorber;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Popup;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Network;
using _Absorber.Infrastructure.Utility.ContentPopulator;
using Unity.Netcode;
using ZLogger;

namespace _Absorber.App.Interactable.Network
{
    [Obsolete]
    [AbsLog]
    public class GrabAndCloneUnique : GrabAndClone
    {
        /// <summary>
        /// True while a clone spawned by this item is alive. Set in OnObjectSpawned and cleared by
        /// the clone's OnKill.
        /// </summary>
        private bool                   _mutex      = false;
        private UniversalMapLocatable  _mutexOwner;
        private IPopupData             _popupInfo;

        [SerializeField]
        protected string toolName = "FOV Tool";

        protected override void Awake()
        {
            base.Awake();
        
            // Built once, so toolName is read here in Awake; a value changed later never reaches
            // the message.
            _popupInfo = new MessagePopup()
                        .SetContent(Locale_Warnings.DuplicateTool.WithArguments(toolName))
                        .SetCancelButton("No")
                        .SetOkButton("Yes")
                        .PerformOnOk(OnOk);
            LocatableBuilt += OnObjectSpawned;
        }

        private void OnOk()
        {
            // Nothing to destroy if no clone has been recorded yet.
            if (_mutexOwner == null) return;

            MonoBehaviourSingleton<MapLocatableManager>.Instance.DestroyMapLocatable(_mutexOwner);
        }

        protected override void OnManipulationStart(ManipulationEventData eventData)
        {
            if (_mutex)
            {
                // Ends the manipulation and releases through OnManipulationEnd, and so through
                // OnRelease, before the popup shows, even though OnGrab was not called for this
                // grab.
                ObjectManipulator.ForceEndManipulation();
                OnManipulationEnd(eventData);
                _popupInfo.Show();
            }
            else
            {
                base.OnManipulationStart(eventData);
            }
        }

        private void OnObjectSpawned(NetworkObjectReference spawnedObj)
        {
            // A reference that does not resolve to a spawned object on this peer is ignored.
            if (!spawnedObj.TryGet(out var networkObject)) return;
        
            var locatable = networkObject.GetComponent<UniversalMapLocatable>();
            if (locatable == null) 
            {
                Logger.Warning(this, "Null object spawned via grab and clone?");
                return;
            }
            _mutexOwner = locatable;
            // The kill handler clears only the flag; _mutexOwner still points at the killed
            // locatable.
            _mutexOwner.OnKill += _ => _mutex = false;
            _mutex = true;
        }
        
        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new (() => ZLog.GetLogger<GrabAndCloneUnique>());
        private static Microsoft.Extensions.Logging.ILogger              Logger => _loggerLazy.Value;
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new (() => ZLog.GetLogger<GrabAndCloneUnique>());
            }
        }
    }
}
