/*
 * Opens one edit popup for a LocatableGrouping that arrives on the MapLocatableEditor popup
 * stream, then writes the edited values back to that group. The group's current save state seeds a
 * new GroupEditMenuElement and GroupEditMenuController, and the popup is shown at the right top
 * corner. CancelEdit leads to ClearMenuVisuals. FinalizeEdit rebuilds a save state from the
 * controller and the group's blueprint, applies its properties and location to the group, and then
 * clears. _isMenuOpen and _targetGroup link these steps, and only ClearMenuVisuals resets them.
 */
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Controllers.Popup.MenuPopup;
using _Absorber.AppUI.Views;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.MapLocatables.Grouping;
using Doozy.Runtime.Signals;
using Microsoft.Extensions.Logging;
using Plugins.Doozy.Runtime.SignalUtility;
using Ulink.Runtime;
using Unity.Collections;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder.Popups {
    [AbsLog]
    public partial class GroupEditMenuBuilder : MonoBehaviour {
        /// <summary>
        /// Subscribed in Start and released in OnDestroy; payloads come in as UniversalMapLocatable
        /// and the handler keeps only groupings.
        /// </summary>
        private readonly SignalProcessor<StreamId.Popup, UniversalMapLocatable> _editProcessor =
            new SignalProcessor<StreamId.Popup, UniversalMapLocatable>(StreamId.Popup.MapLocatableEditor);

        /// <summary>
        /// When it holds a value, GetMapLocatableCreationArguments copies it, so fields the menu
        /// does not edit are kept; ClearMenuVisuals sets it back to null.
        /// </summary>
        private MapLocatableSaveState? _originalState;
        private GroupEditMenuController _menuController;
        private GroupEditMenuElement _menuVisuals;
        private bool _isMenuOpen;
        private IPopupData _currentPopup;
        private LocatableGrouping _targetGroup;

        public void Start() {
            _editProcessor.DataReceived += EditGroupOnDataReceived;
        }

        public void OnDestroy() {
            _editProcessor.DataReceived -= EditGroupOnDataReceived;
        }

        private void EditGroupOnDataReceived(UniversalMapLocatable locatable) {
            // A locatable that is not a grouping is ignored, and so is null, because the type
            // pattern fails on null.
            if (locatable is not LocatableGrouping groupLocatable) {
                return;
            }
            //If an edit menu is already open ignore the request. We cannot edit multiple locatables at once.
            if (_isMenuOpen) {
                return;
            }
            // The flag and the target are set before the popup is built. The grouping reaches the
            // controller only after OpenGroupEditMenu has created the controller and shown the
            // popup.
            _isMenuOpen = true;
            _targetGroup = groupLocatable;
            var currentState = _targetGroup.GetSaveState(true);
            OpenGroupEditMenu(currentState);
            _menuController?.SetGrouping(groupLocatable);
        }

        private void OpenGroupEditMenu(MapLocatableSaveState valuesToLoad) {
            _menuVisuals = new GroupEditMenuElement();
            _menuController = new GroupEditMenuController();
            _menuController.Initialize(_menuVisuals);
            _menuVisuals.userData = _menuController;
            LoadSaveStateIntoMenu(valuesToLoad);
            _currentPopup = new ElementPopup(_menuVisuals, _menuController, true)
                .SetPosition(PopupPosition.RightTopCorner);
            _menuController.CancelEdit += ClearMenuVisuals;
            _menuController.FinalizeEdit += FinalizeMenuState;
            _currentPopup.Show();
        }

        private void FinalizeMenuState() {
            var arguments = GetMapLocatableCreationArguments();
            // If no arguments can be built (no controller, no target or no blueprint), nothing is
            // applied and the popup stays open.
            if (arguments is null || _targetGroup == null) {
                return;
            }
            _targetGroup.LocatableProperties.UpdateProperties(arguments.Value.properties,true,false);
            _targetGroup.UpdateLocationOnMap(arguments.Value.locatableInfo, true);
            ClearMenuVisuals();
        }

        private MapLocatableSaveState? GetMapLocatableCreationArguments() {
            if (_menuController == null || _targetGroup == null) {
                return null;
            }

            var blueprint = _targetGroup.baseBlueprint;

            if (blueprint == null) {
                Logger.Warning(this, "Null blueprint on current asset selection?!?!");
                return null;
            }
            var menuName = _menuController.LocatableName;
            // An empty or null menu name falls back to the blueprint's name; for example, an empty
            // field on a group whose blueprint is named Squad saves the name Squad.
            var name = string.IsNullOrEmpty(menuName) ? blueprint.BlueprintName : menuName;
            var properties = new MapLocatablePropertiesSerialized();
            
            // The code comes from the controller's symbol applied over the blueprint's base code,
            // not from any saved state.
            properties.UpdateValueOfProperty(new MapLocatableIdentificationProperty {
                IdentificationCode = _menuController.Symbol.ApplyUIValue(blueprint.symbolIdentificationCode)
            });
            
            properties.UpdateValueOfProperty(new MapLocatableDescriptionProperty {
                Description = _menuController.Description
            });
            properties.UpdateValueOfProperty(new MapLocatableNameProperty {
                Name = name
            });
            
            // The state is read through Nullable.Value, so it is a value type, and the copy can be
            // edited without touching _originalState; fields that are not overwritten, such as
            // instanceGuid and localRenderRot, carry over. Without a stored state, a new one is
            // built with instanceGuid 0 and a default render rotation.
            if (_originalState is { } state) {
                var copy = state;
                copy.locatableName = name;
                copy.locatableInfo = _menuController.Location;
                copy.properties = properties;
                copy.blueprintGuid = blueprint.BlueprintIdentifier.guid;
                copy.blueprintName = blueprint.BlueprintName;
                return copy;
            }
            
            // Handle case where there's no stored saveState
            return new MapLocatableSaveState {
                locatableName = name,
                locatableInfo = _menuController.Location,
                blueprintGuid = blueprint.BlueprintIdentifier.guid,
                blueprintName = blueprint.BlueprintName,
                localRenderRot = default,
                instanceGuid = 0,
                properties = properties
            };
        }

        /// <summary>
        /// Closes the popup and resets every per-edit field, including _isMenuOpen, so the next
        /// grouping request can open a fresh menu; both cancel and the end of finalize come here.
        /// </summary>
        private void ClearMenuVisuals() {
            _currentPopup?.Close();
            _isMenuOpen = false;
            _menuController?.Unbind();
            _menuController = null;
            _currentPopup = null;
            _menuVisuals = null;
            _originalState = null;
            _targetGroup = null;
        }

        /// <summary>
        /// Location is copied directly. Name, description and symbol come from the serialized
        /// properties, and a null properties object counts as having none of them.
        /// </summary>
        private void LoadSaveStateIntoMenu(MapLocatableSaveState state) {
            if (_menuController == null) {
                return;
            }
            _menuController.Location = state.locatableInfo;
            MapLocatablePropertiesSerialized propertiesSerialized = state.properties;

            FixedString64Bytes name = state.blueprintName;
            if (propertiesSerialized?.TryGetValueOfProperty(out MapLocatableNameProperty nameProperty) ?? false) {
                name = nameProperty.Name;
            }
            if (propertiesSerialized?.TryGetValueOfProperty(out MapLocatableDescriptionProperty descriptionProperty) ?? false) {
                // Description is set only when the property exists, with null turned into an empty
                // string; otherwise the controller keeps its own value.
                _menuController.Description = descriptionProperty.Description ?? string.Empty;
            }
            _menuController.LocatableName = name.ToString();
            if (propertiesSerialized?.TryGetValueOfProperty(out MapLocatableIdentificationProperty idProperty) ?? false) {
                _menuController.Symbol = _menuController.Symbol.ApplyDataValue(idProperty.IdentificationCode);
            }
        }
    }
}
