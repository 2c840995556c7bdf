using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.AppUI.Builder.Elements.PopupMenus;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Utility;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Infrastructure.Managers;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.Popup;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;
using ZLinq;

namespace _Absorber.AppUI.Controllers.Popup.MenuPopup
{

    /// <summary>
    /// The controller for SaveAndLoadMenu.uxml. Refer to the internal comments within the methods to get an idea of what each one does.
    /// </summary>
    [AbsLog]
    public class SaveAndLoadMenuController : IUlinkController
    {
        #region Variables

        /// <summary>
        /// Reserved dropdown entry that stands for creating a new save; a save may not take this
        /// name.
        /// </summary>
        private const string NewFile = "New File";

        private IPopupData _overwritePopup;
        private SaveAndLoadMenuElement _menu;
        private List<string> _lastEditDates;
        /// <summary>
        /// Set to NewFile in OnSerialize, so the dropdown reopens on the new file entry each time
        /// it is rebuilt.
        /// </summary>
        private string _initialName;

        public event Action MenuClosed;

        public bool RuntimeOnly { get; }

        #endregion

        #region Build & Events Methods

        /// <summary>
        /// Collects all reference elements. The required elements are noted within their methods. If they're missing, this element is unusable.
        /// </summary>
        /// <param name="element">The parent element that elements are being extracted from.</param>
        public void OnSerialize(VisualElement element)
        {
            _menu = element.Q<SaveAndLoadMenuElement>();
            _initialName = NewFile;
            if (_menu is null)
            {
                throw new MissingVisualElement(typeof(SaveAndLoadMenuElement));
            }
        }

        /// <summary>
        /// Registers any necessary events and UI set up. Use this on the menu state completion or any other trigger you can think of.
        /// </summary>
        public void Bind()
        {
            _menu.Header.OnCloseButtonClicked += CloseMenu;
            _menu.SaveButton.clicked += OnSave;
            _menu.LoadButton.clicked += OnLoad;
            _menu.DeleteButton.clicked += OnDelete;
            _menu.MissionsDropdown.RegisterValueChangedCallback(SelectedMissionChanged);
            // The manager events are subscribed only if the singleton exists, but UpdateDropdown
            // below uses the instance unconditionally.
            if (AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Initialized)
            {
                AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.SavesUpdated += UpdateDropdown;
                AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.SaveAdded += UpdateDropdown;
                AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.SaveRemoved += UpdateDropdown;
            }

            // Fills the choices and the date list before any selection change handler can index
            // into them.
            UpdateDropdown();
        }

        public void Unbind()
        {
            // A warning or input popup left open would otherwise still run its OK action against a
            // menu that is no longer bound.
            _overwritePopup?.Close();
            _overwritePopup = null;
            _menu.Header.OnCloseButtonClicked -= CloseMenu;
            _menu.SaveButton.clicked -= OnSave;
            _menu.LoadButton.clicked -= OnLoad;
            _menu.DeleteButton.clicked -= OnDelete;
            _menu.MissionsDropdown.UnregisterValueChangedCallback(SelectedMissionChanged);
            if (AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Initialized)
            {
                AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.SavesUpdated -= UpdateDropdown;
                AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.SaveAdded -= UpdateDropdown;
                AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.SaveRemoved -= UpdateDropdown;
            }
        }

        /// <summary>
        /// Triggered when save option is pressed.
        /// </summary>
        private void OnSave()
        {
            var currentSave = _menu.CurrentSave;
            if (currentSave == NewFile)
            {
                // A new save asks for a name first; an existing name among the choices is treated
                // as an overwrite and needs confirmation.
                InputPopup(Locale_MenuTitles.SelectSaveName, name =>
                {
                    if (name == NewFile)
                    {
                        WarningPopup(Locale_Warnings.ReservedSaveName.WithArguments(NewFile), () => { });
                        return;
                    }

                    PerformSave(name, _menu.MissionsDropdown.choices.Contains(name));
                });
            }
            else
            {
                // For an existing save, the overwrite warning is shown whenever the name differs
                // from _initialName; since that is NewFile, any real save name triggers it.
                PerformSave(currentSave, currentSave != _initialName);
            }
        }

        /// <summary>
        /// Performs the save action, throwing a warning if the given save file is of the same name as the current save file IF overriding.
        /// </summary>
        private void PerformSave(string saveName, bool isOverride)
        {
            // Saves run fire and forget, so the menu closes before the save has finished and any
            // failure is not seen here.
            if (isOverride)
            {
                WarningPopup(Locale_Warnings.OverrideValue.WithArguments(saveName), () =>
                {
                    AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.SaveSceneState(saveName).Forget();
                    CloseMenu();
                });
            }
            else
            {
                AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.SaveSceneState(saveName).Forget();
                CloseMenu();
            }
        }

        /// <summary>
        /// Performs the load action, throwing a warning first in case the data in the current scene will by removed.
        /// </summary>
        private void OnLoad()
        {
            var save = _menu.CurrentSave;
            WarningPopup(Locale_Warnings.LoadSave.WithArguments(save), () =>
            {
                AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.LoadSceneState(save, false).Forget();
                CloseMenu();
            });
        }

        /// <summary>
        /// Performs the delete action, throwing a warning first in case you want to cancel deleting.
        /// </summary>
        private void OnDelete()
        {
            var save = _menu.CurrentSave;
            WarningPopup(Locale_Warnings.DeleteValue.WithArguments(save), () =>
            {
                AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.DeleteSave(save);
                CloseMenu();
            });
        }

        /// <summary>
        /// Instantiates a message popup with the given locale record as its content.
        /// </summary>
        private void WarningPopup(LocalizedString popupContent, Action onOk)
        {
            // Only one popup is kept at a time; opening a new one closes the previous one.
            _overwritePopup?.Close();
            _overwritePopup = new MessagePopup().SetContent(popupContent).PerformOnOk(onOk).SetOkButton(Locale_Buttons.Ok).SetCancelButton(Locale_Buttons.Cancel, false);
            _overwritePopup.Show();
        }

        /// <summary>
        /// Instantiates an input popup with the given locale record as its title.
        /// </summary>
        private void InputPopup(LocalizedString popupName, Action<string> onOk)
        {
            _overwritePopup?.Close();
            _overwritePopup = new InputPopup().PerformOnResult(onOk).SetTitle(popupName).SetOkButton(Locale_Buttons.Ok).SetCancelButton(Locale_Buttons.Cancel, false);
            _overwritePopup.Show();
        }

        /// <summary>
        /// On closing the menu, close any warning popup and trigger the MenuClosed event.
        /// </summary>
        private void CloseMenu()
        {
            _overwritePopup?.Close();
            MenuClosed?.Invoke();
        }

        #endregion

        #region Population Methods

        /// <summary>
        /// Matches the manager events' signature; the changed save name is ignored and the whole
        /// list is rebuilt.
        /// </summary>
        private void UpdateDropdown(string saveName)
        {
            UpdateDropdown();
        }

        private void SelectedMissionChanged(ChangeEvent<string> changeEvent = null)
        {
            // Choosing New File swaps the save button to Save As and disables load and delete,
            // which need an existing file.
            var isCreatingFile = _menu.MissionsDropdown.value == NewFile;
            _menu.SaveButton.LocalizedText = isCreatingFile ? Locale_Buttons.SaveAs : Locale_Buttons.Save;
            _menu.LoadButton.SetEnabled(!isCreatingFile);
            _menu.DeleteButton.SetEnabled(!isCreatingFile);
            // The dates list is kept index-aligned with the choices by the N/A entry inserted at
            // position 0, matching NewFile.
            _menu.UpdateDate(_lastEditDates[_menu.MissionsDropdown.index]);
        }

        private void UpdateDropdown()
        {
            var missionList = AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.GetSaveFileNames().ToList();
            missionList.Insert(0, NewFile);
            // A null date list becomes empty, leaving just N/A, so any real save selected then
            // indexes past the end.
            _lastEditDates = AbsorberNetworkSingleton<SceneSaveAndLoadManager>.Instance.GetSaveDates()?.ToList() ?? new List<string>();
            _lastEditDates.Insert(0, "N/A");
            _menu.MissionsDropdown.choices = missionList;
            // Setting the value raises the change callback, and SelectedMissionChanged runs again
            // below after the dates list has been rebuilt.
            _menu.MissionsDropdown.value = _initialName;
            SelectedMissionChanged();
        }

        #endregion
        
        #region ILogger

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        private static System.Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<SaveAndLoadMenuController>());
        
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Subsystem registration runs on play start even with domain reload disabled, so a
            // logger cached from an earlier session is dropped here.
            if (_loggerLazy.IsValueCreated) //Reset logger in case of Multiplayer->Single Player transition
            {
                _loggerLazy = new(() => ZLog.GetLogger<SaveAndLoadMenuController>());
            }
        }
        
        #endregion
    }
}
