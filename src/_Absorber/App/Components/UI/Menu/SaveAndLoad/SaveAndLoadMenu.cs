/*
 * Lists the scene save files that SceneSaveAndLoadManager reports as selectable cards through a
 * content populator, and saves, loads and deletes them from buttons. The names of the cards are
 * mirrored in _currentFiles, which the overwrite check and full rebuilds rely on. The manager's
 * add, remove and update events keep the cards in step with the files on disk. Pressing a card
 * sets SelectedFile, whose setter turns the load and delete buttons on or off. Saving over an
 * existing name and deleting both ask for confirmation, and save failures are shown in a short
 * popup.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using _Absorber.App.Utility;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.Utility.Audio;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Infrastructure.Managers.SaveAndLoad;
using _Absorber.Infrastructure.Popup;
using _Absorber.Infrastructure.Utility;
using _Absorber.Infrastructure.Visual.Abstractions;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.SaveAndLoad
{
    [AbsLog]
    public class SaveAndLoadMenu : MonoBehaviour
    {
        [SerializeField] private GameObject saveCardPrefab;

        [SerializeField]
        private InterfaceReference<IContentPopulator> contentPopulator;

        [SerializeField]
        private InterfaceReference<IGenericButton> saveFile;

        [SerializeField]
        private InterfaceReference<IGenericButton> loadFile;

        [SerializeField]
        private InterfaceReference<IGenericButton> deleteFile;

        [SerializeField]
        private InterfaceReference<IGenericButton> addFile;

        [SerializeField]
        private TMPro.TMP_InputField saveName;
        
        [SerializeField]
        private GameObject saveFileContainer;

        [SerializeField]
        private GameObject filesContainer;

        private IPopupData _deleteSavePopup;

        /// <summary>
        /// Names of cards the populator actually created; CreateSaveCard and RemoveSaveCard keep it
        /// in step with the list.
        /// </summary>
        private readonly HashSet<string> _currentFiles = new HashSet<string>();

        private string _selectedFile;

        private string SelectedFile
        {
            get => _selectedFile;
            // Setting the same value again is ignored. A non-null file enables the load and delete
            // buttons and null disables both, so they act only while a card is selected.
            set
            {
                if (_selectedFile == value) return;
                _selectedFile = value;
                if (value != null)
                {
                    loadFile.Value.Enable();
                    deleteFile.Value.Enable();
                }
                else
                {
                    loadFile.Value.Disable();
                    deleteFile.Value.Disable();
                }
            }
        }

        private void Start()
        {
            PopulateSaves();
            SetContentPage(true);
        }

        /// <summary>
        /// Manager and button handlers are attached only while enabled. Manager events raised while
        /// the menu is disabled are not seen, and OnEnable does not rebuild the cards.
        /// </summary>
        private void OnEnable()
        {
            SceneSaveAndLoadManager.Instance.SaveAdded += OnSaveAdded;
            SceneSaveAndLoadManager.Instance.SaveRemoved += OnSaveRemoved;
            SceneSaveAndLoadManager.Instance.SavesUpdated += OnSavesUpdated;

            saveFile.Value.OnButtonClick += OnCreateSave;
            loadFile.Value.OnButtonClick += LoadSave;
            deleteFile.Value.OnButtonClick += DeleteSave;
            addFile.Value.OnButtonClick += OnAddSave;
            
            SetContentPage(true);
        }

        private void OnDisable()
        {
            SceneSaveAndLoadManager.Instance.SaveAdded -= OnSaveAdded;
            SceneSaveAndLoadManager.Instance.SaveRemoved -= OnSaveRemoved;
            SceneSaveAndLoadManager.Instance.SavesUpdated -= OnSavesUpdated;

            saveFile.Value.OnButtonClick -= OnCreateSave;
            loadFile.Value.OnButtonClick -= LoadSave;
            deleteFile.Value.OnButtonClick -= DeleteSave;
            addFile.Value.OnButtonClick -= OnAddSave;
        }

        private void PopulateSaves()
        {
            var files = SceneSaveAndLoadManager.Instance.GetSaveFileNames();

            // Loop over a copy, because RemoveSaveCard removes entries from _currentFiles during
            // the loop.
            foreach (var file in _currentFiles.ToArray())
            {
                RemoveSaveCard(file);
            }

            foreach (var file in files)
            {
                CreateSaveCard(file);
            }

            // Every change to the card set ends with this pair of calls: indexes first, then
            // refresh.
            contentPopulator.Value.UpdateRelativeIndexes();
            contentPopulator.Value.Refresh();
        }

        private void OnSaveAdded(string save)
        {
            CreateSaveCard(save);
            contentPopulator.Value.UpdateRelativeIndexes();
            contentPopulator.Value.Refresh();
        }
        
        private void OnSaveRemoved(string save)
        {
            RemoveSaveCard(save);
            contentPopulator.Value.UpdateRelativeIndexes();
            contentPopulator.Value.Refresh();
        }

        private void OnSavesUpdated()
        {
            PopulateSaves();
        }

        private void CreateSaveCard(string file)
        {
            // The prefab's button component is the template for the new card. RemoveSaveCard later
            // removes the card by the same file name.
            var button = saveCardPrefab.GetComponent<IGenericButton>();
            _Absorber.Infrastructure.Utility.ContentPopulator.ContentItemCreationArguments arguments = new(button, file, null, Pressable: true,
                OnPressed: state =>
                {
                    // Pressing selects this card's file and releasing clears the selection. An
                    // open delete popup is closed because RemoveSave reads SelectedFile when OK is
                    // pressed, and it would otherwise delete whatever file is selected at that
                    // time.
                    SelectedFile = state ? file : null;
                    _deleteSavePopup?.Close();
                });

            contentPopulator.Value.AddItem(arguments, out var item);
            // Only created cards are recorded, so a failed add leaves no name for the overwrite
            // check to match.
            if (item != null)
            {
                _currentFiles.Add(file);
            }
        }

        private void RemoveSaveCard(string file)
        {
            contentPopulator.Value.Remove(file);
            _currentFiles.Remove(file);
        }

        public void OnCreateSave(bool state)
        {
            if (string.IsNullOrEmpty(saveName.text))
            {
                Logger.Warning(this, "Tried to make a save with an empty name");
                return;
            }

            var fileName = saveName.text;

            // Check if save name already exists
            if (_currentFiles.Contains(fileName) ||
                _currentFiles.Any(f => Path.GetFileNameWithoutExtension(f) == fileName))
            {
                new MessagePopup()
                    .SetContent(Locale_Warnings.OverrideValue.WithArguments(fileName))
                    .PerformOnOk(() => SaveSceneStateToFile(fileName).Forget())
                    .SetCancelButton("Cancel")
                    .Show();

                return;
            }

            SaveSceneStateToFile(fileName).Forget();
        }

        private void LoadSave(bool state)
        {
            if (SelectedFile == null) return;
            SceneSaveAndLoadManager.Instance.LoadSceneState(SelectedFile).Forget();
        }

        private void DeleteSave(bool state)
        {
            // Clicks while the confirmation is showing do nothing, so at most one delete popup is
            // open.
            if (_deleteSavePopup is { IsShowing: true }) return;

            _deleteSavePopup = new MessagePopup()
                .SetContent(Locale_Warnings.DeleteValue.WithArguments(SelectedFile))
                .SetCancelButton("Cancel")
                .PerformOnOk(RemoveSave);

            _deleteSavePopup.Show();
        }

        private async void RemoveSave()
        {
            // The selection may have been cleared after the popup opened; in that case nothing is
            // deleted.
            if (SelectedFile == null) return;
            SceneSaveAndLoadManager.Instance.DeleteSave(SelectedFile);
            SelectedFile = null;

            // The deletion and clearing the selection happen at once; the close sound and the
            // refresh wait for the next frame.
            await UniTask.NextFrame();

            StaticAudioClipLookup.PlayClip(AudioClipType.Close);
            contentPopulator.Value.Refresh();
        }

        private async UniTaskVoid SaveSceneStateToFile(string fileName)
        {
            var result = await SceneSaveAndLoadManager.Instance.SaveSceneState(fileName);
            if (!result.success)
            {
                // Maps each failure kind to its warning text. None and Other share the
                // unknown-error message, and any other value throws.
                var errorMotivation = result.errorType switch
                {
                    SceneSaveAndLoadManager.SceneSaveResult.ErrorType.SceneNotReady => Locale_Warnings
                        .FailedToSaveNotReady,
                    SceneSaveAndLoadManager.SceneSaveResult.ErrorType.InvalidName => Locale_Warnings
                        .FailedToSaveInvalidName,
                    SceneSaveAndLoadManager.SceneSaveResult.ErrorType.FileIOError => Locale_Warnings.FailedToSaveFileIO,
                    SceneSaveAndLoadManager.SceneSaveResult.ErrorType.VersionMismatch => Locale_Warnings
                        .FailedToSaveVersionMismatch,
                    SceneSaveAndLoadManager.SceneSaveResult.ErrorType.None or
                        SceneSaveAndLoadManager.SceneSaveResult.ErrorType.Other => Locale_Warnings
                        .FailedToSaveUnknown,
                    _ => throw new ArgumentOutOfRangeException()
                };

                new MessagePopup()
                  .SetContent(Locale_Warnings.FailedToSave.WithLocalArguments(("error", errorMotivation)))
                  .SetDuration(PopupDuration.Short)
                  .SetMessageType(PopupMessageType.Info)
                  .Show();

                contentPopulator.Value.Refresh();
                
                return;
            }
            
            // success
            SetContentPage(true);
            saveName.text = string.Empty;

            await UniTask.NextFrame();

            contentPopulator.Value.Refresh();
        }

        private void OnAddSave(bool state)
        {
            // Prefills the name field with the selected file's name minus its extension, so
            // save1.dat becomes save1. With nothing selected the field is emptied.
            saveName.text = Path.GetFileNameWithoutExtension(SelectedFile ?? string.Empty);
        }

        private void SetContentPage(bool isContent)
        {
            // true shows the file list and hides the save-name container, and false does the
            // reverse, so exactly one of the two is active.
            filesContainer.SetActive(isContent);
            saveFileContainer.SetActive(!isContent);
            contentPopulator.Value.Refresh();
        }

        private bool ValidateButtonPrefab(GameObject prefab) =>
            prefab != null && prefab.GetComponentInChildren<IGenericButton>() != null;

        private static System.Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<SaveAndLoadMenu>());
        private static ILogger Logger => _loggerLazy.Value;

        // In case of domain reloads, we need to reset the cached loggers.
        // This will cause them to be lazily re-initialized.
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Only a logger that was already created is replaced; an unused Lazy still builds its
            // logger on first use.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<SaveAndLoadMenu>());
            }
        }
    }
}
