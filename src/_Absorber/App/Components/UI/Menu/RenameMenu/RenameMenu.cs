/*
 * Opens a rename prompt for a map locatable named in a local RenameMenu UI event. The prompt
 * reopens the menu, tracks that locatable, listens for its kill and prefills the input field. On
 * submit it writes the field's text as the locatable's name property and then closes the menu.
 * Cancel, or killing the tracked locatable, closes the menu and clears the target and the field.
 */
using System;
using _Absorber.App.Components.Virtual.Keyboard;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.MapLocatable;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.RenameMenu
{
    [AbsLog]
    public class RenameMenu : MonoBehaviour
    {
        private Infrastructure.Managers.MapLocatables.Locatable.UniversalMapLocatable _targetLocatable;


        [SerializeField]
        private VirtualInputField inputField;

        public void Awake()
        {
            // The subscription lasts for the component's whole lifetime, not just while it is
            // enabled, and is removed in OnDestroy.
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.RenameMenu, OnRenameRequest);
        }

        public void OnDestroy()
        {
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(EventUIType.RenameMenu, OnRenameRequest);
        }

        private void OnRenameRequest(AbsorberUIEventData data)
        {
            if (data.IsNetworkEvent)
            {
                return;
            }

            // Any RenameMenu event whose Data is not a UniversalMapLocatable is ignored, including
            // the events this handler raises itself.
            if (data.Data is not Infrastructure.Managers.MapLocatables.Locatable.UniversalMapLocatable locatable)
            {
                return;
            }

            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.RenameMenu, false);
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.RenameMenu, true);

            // Unhooks the previously tracked locatable so that its later kill cannot cancel the
            // new rename.
            if (_targetLocatable != null)
            {
                _targetLocatable.OnKill -= OnKill;
            }

            _targetLocatable = locatable;
            _targetLocatable.OnKill += OnKill;
        
            // Prefills the field with the current name, or with the blueprint name when the name
            // is missing or empty.
            var currentLocatableName = _targetLocatable.LocatableProperties?.GetValueOfProperty<MapLocatableNameProperty>()?.Name;
            if (!string.IsNullOrEmpty(currentLocatableName))
            {
                inputField.text = currentLocatableName;
            }
            else
            {
                inputField.text = _targetLocatable.baseBlueprint.BlueprintName;
            }
        }

        public void OnRenameSubmit()
        {
            // If there is no target or the text is empty, the name is left unchanged and the menu
            // object is hidden directly.
            if (_targetLocatable == null || string.IsNullOrEmpty(inputField.text))
            {
                gameObject.SetActive(false);
                return;
            }
            
            var nameProperty = new MapLocatableNameProperty { Name = inputField.text };
            _targetLocatable.LocatableProperties.UpdateValueOfProperty(nameProperty);
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.RenameMenu, false);
            if (_targetLocatable != null)
            {
                _targetLocatable.OnKill -= OnKill;
            }

            _targetLocatable = null;
        }

        public void OnRenameCancel()
        {
            AbsorberUIEventHandler.Instance.InvokeEvent(EventUIType.RenameMenu, false);
            if (_targetLocatable != null)
            {
                _targetLocatable.OnKill -= OnKill;
            }

            _targetLocatable = null;
            inputField.text = "";
        }

        /// <summary>
        /// Killing the tracked locatable while the rename is pending cancels the rename.
        /// </summary>
        private void OnKill(Core.ObjectPool.Abstract.IKillable i)
        {
            OnRenameCancel();
        }

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<RenameMenu>());
            }
        }

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<RenameMenu>());
    }
}
