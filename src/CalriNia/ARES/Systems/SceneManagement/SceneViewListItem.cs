/*
 * Displays one scene file in the scrollable list: its name, an icon chosen by file extension, a
 * background chosen by ownership and state, a progress bar, and the share, unshare, receive,
 * cancel and delete buttons. Update polls the bound SceneFileInfo every frame, toggles the
 * progress display and recomputes which buttons are shown. Button clicks pass the item's value to
 * the callbacks in the SceneViewListItemActions set by the list. That container must be set before
 * Update or UpdateItem runs with a value, since both call into it.
 */
using System;
using System.Linq;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.GlobalGUI.ScrollableLists.Tests;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneViewListItem : BaseScrollableList_Item
    {
        /// <summary>
        /// Progress below 0.7 still allows cancelling. From 0.7 up to just under 1.0, an own import
        /// shows no termination button.
        /// </summary>
        private const float PROGRESSION_THRESHOLD_FOR_CANCELLABLE = 0.7f;

        /// <summary>
        /// These objects are hidden while the slot has no value.
        /// </summary>
        [SerializeField] private GameObject[] _deactivatableObjectIfEmpty;
        [SerializeField] private TextMeshProUGUI _fileLabel;
        [SerializeField] private CalriNiaAction _deleteButton;
        [SerializeField] private CalriNiaAction _cancelButton;
        [SerializeField] private CalriNiaAction _shareButton;
        [SerializeField] private CalriNiaAction _unshareButton;
        [SerializeField] private CalriNiaAction _receiveButton;
        [SerializeField] private Image _fileIcon;
        [SerializeField] private GameObject _pendingIcon;
        [SerializeField] private Transform _progressAnchor;
        [SerializeField] private GameObject _progressIndicator;
        [SerializeField] private RawImage _backgroundImage;

        /// <summary>
        /// Starts as true, so the first Pending or Converted state changes it and triggers
        /// UpdateItem.
        /// </summary>
        private bool _onProgress = true;
        
        private MeshRenderer _progressMeshRenderer;
        private RawImage _progressImage;
        private SceneViewListItemActions _listActions;
        private float _progress;
        private int _mainTexProperty;
        private SceneFileInfo _value;

        /// <summary>
        /// The setter casts, so assigning anything other than a SceneFileInfo or null throws.
        /// </summary>
        public override object Value
        {
            get => _value;
            set => _value = (SceneFileInfo)value;
        }

        public override CalriNiaScrollableListActionsContainer ListItemActionContainer
        {
            get => _listActions;
            set => _listActions = (SceneViewListItemActions)value;
        }

        private void Awake()
        {
            _progressImage = _progressAnchor.GetComponent<RawImage>();
            _mainTexProperty = Shader.PropertyToID("_MainTex");
            
            _deleteButton.SetAction(DeleteButtonClicked);
            _cancelButton.SetAction(CancelButtonClicked);
            _receiveButton.SetAction(ReceiveButtonClicked);
            _shareButton.SetAction(ShareButtonClicked);
            _unshareButton.SetAction(UnshareButtonClicked);
        }

        private void Update() => ScaleProgress();

        private void ScaleProgress()
        {
            if (IsEmpty)
            {
                return;
            }

            // Pending and Converted hide the progress bar and return. Progression while the bar is
            // hidden refreshes the buttons and then falls through to show it. Any other state goes
            // straight to the progress update.
            switch (_value.CurrentState)
            {
                case ContainerState.Pending:
                    SetProgressIndicator(false);
                    SetButtons();
                    return;
                case ContainerState.Progression when !_onProgress:
                    SetButtons();
                    break;
                case ContainerState.Converted:
                    SetButtons();
                    SetProgressIndicator(false);
                    return;
            }

            SetProgressIndicator(true);
            var progress = _value.CurrentProgress;
            // Skips redrawing when the progress is unchanged, so the buttons and scale are reset
            // only when it changes.
            if (Mathf.Approximately(_progress, progress))
            {
                return;
            }

            _progress = progress;
            SetButtons();

            // The bar's width scales with progress, so 0.4 shows it at 40% of its full width.
            _progressAnchor.localScale = new Vector3(_progress, 1f, 1f);
        }

        private void SetProgressIndicator(bool value)
        {
            // Does nothing when both the flag and the indicator already match, which keeps the
            // per-frame call cheap.
            if (_onProgress == value && _progressIndicator.activeSelf == value)
            {
                return;
            }

            // Set before UpdateItem so that the buttons it picks see the new progress flag.
            _onProgress = value;
            
            UpdateItem();

            _progressAnchor.gameObject.SetActive(value);
            _progressIndicator.SetActive(value);
            _pendingIcon.SetActive(value);
        }

        public override void UpdateItem()
        {
            bool isNotEmpty = _value != null;
            
            foreach (var go in _deactivatableObjectIfEmpty)
            {
                if (go.activeSelf != isNotEmpty)
                {
                    go.SetActive(isNotEmpty);
                }
            }

            if (!isNotEmpty)
            {
                return;
            }

            string fileName;
            if (_value.IsRemoteModel)
            {
                // Takes the last path segment for either separator: models\site/tower.ifc yields
                // tower.ifc.
                fileName = _value.RemoteModelData.SourceFullDisplayPath.Split('\\', '/').Last();
            }
            else
            {
                fileName = _value.LocalModelData.ImportArgs.File.DisplayName;
            }

            _fileLabel.text = fileName;
            
            SetButtons();
            
            SetMetaDataValues(fileName);
        }
        
        private void SetMetaDataValues(string fileName)
        {
            var metaData = _listActions.GetMetaDataInformation();
            // The text after the last dot is the lookup key, so "tower.ifc" gives "ifc". A name
            // without a dot uses the whole name as the key, and an unknown key falls back to
            // DefaultIcon.
            var fileNamePieces = fileName.Split('.');
            var extension = fileNamePieces.Last();

            if (!metaData.IconsPerExtension.TryGetValue(extension, out var icon))
            {
                icon = metaData.DefaultIcon;
            }

            _fileIcon.material = icon;
            var material = metaData.DefaultMaterial;
            
            // Items with local data show import progress and, once converted, an own or foreign
            // background. Items without local data show network progress on the default
            // background.
            if (_value.HasLocalData)
            {
                _progressImage.material = metaData.ImportProgressMaterial;

                if (_value.LocalModelData.CurrentState == ContainerState.Converted)
                {
                    material = _value.IsLocalImport ? metaData.OwnershipMaterial : metaData.ForeignMaterial;
                }
            }
            else
            {
                _progressImage.material = metaData.NetworkProgressMaterial;
            }

            _backgroundImage.material = material;
        }

        private void SetButtons(SharingButtonState sharing, TerminationButtonState termination)
        {
            _cancelButton.SetGameObjectActive(termination == TerminationButtonState.Cancel);
            _deleteButton.SetGameObjectActive(termination == TerminationButtonState.Delete);
            
            // Every sharing button stays hidden when sharing is not allowed, whatever state was
            // chosen.
            bool shareAllowed = _listActions.ShareAllowed();
            _unshareButton.SetGameObjectActive(shareAllowed && sharing == SharingButtonState.Unshare);
            _shareButton.SetGameObjectActive(shareAllowed && sharing == SharingButtonState.Share);
            _receiveButton.SetGameObjectActive(shareAllowed && sharing == SharingButtonState.Receive);
        }

        /// <summary>
        /// Chooses buttons by origin, progress and the auto toggles. Own imports show Delete when
        /// idle, plus Share (or Unshare if already remote) unless auto share is on; while in
        /// progress they show Cancel below 0.7 or at about 1.0. Received local copies show nothing
        /// with auto receive, Delete when idle, and Cancel below 0.7. Remote-only files show
        /// Receive when idle and auto receive is off.
        /// </summary>
        private void SetButtons()
        {
            var sharingButtonState = SharingButtonState.None;
            var terminationButtonState = TerminationButtonState.None;
            
            bool autoShareActive = _listActions.IsAutoShareFilesActive();
            bool autoReceiveActive = _listActions.IsAutoGetSharedFilesActive();
            
            if (_value.IsLocalImport)
            {
                if (!_onProgress)
                {
                    terminationButtonState = TerminationButtonState.Delete;

                    if (!autoShareActive)
                    {
                        if (_value.IsRemoteModel)
                        {
                            sharingButtonState = SharingButtonState.Unshare;
                        }
                        else
                        {
                            sharingButtonState = SharingButtonState.Share;
                        }
                    }
                }
                else if (_value.CurrentProgress >= 0 && _value.CurrentProgress < PROGRESSION_THRESHOLD_FOR_CANCELLABLE)
                {
                    // A progress of 0.5 lands here. A progress of 0.85 reaches the later branches
                    // and, not being about 1.0, shows no button; negative progress also shows
                    // none.
                    terminationButtonState = TerminationButtonState.Cancel;
                }
                else if (Mathf.Approximately(_value.CurrentProgress, 1.0f))
                {
                    terminationButtonState = TerminationButtonState.Cancel;
                }
                else
                {
                    terminationButtonState = TerminationButtonState.None;
                }
            }
            else if (_value.HasLocalData)
            {
                // With auto receive on, received files get no termination button at all.
                if (autoReceiveActive)
                {
                    terminationButtonState = TerminationButtonState.None;
                }
                else if (!_onProgress)
                {
                    terminationButtonState = TerminationButtonState.Delete;
                }
                else if (_value.CurrentProgress >= 0 && _value.CurrentProgress < PROGRESSION_THRESHOLD_FOR_CANCELLABLE)
                {
                    terminationButtonState = TerminationButtonState.Cancel;
                }
                else
                {
                    terminationButtonState = TerminationButtonState.None;
                }
            }
            else if (!autoReceiveActive && !_onProgress)
            {
                sharingButtonState = SharingButtonState.Receive;
                terminationButtonState = TerminationButtonState.None;
            }

            SetButtons(sharingButtonState, terminationButtonState);
        }

        private void UnshareButtonClicked() => _listActions.Unshare?.Invoke(_value);

        private void ShareButtonClicked() => _listActions.Share?.Invoke(_value);

        private void ReceiveButtonClicked() => _listActions.Receive?.Invoke(_value);

        private void CancelButtonClicked() => _listActions.Cancel?.Invoke(_value);

        /// <summary>
        /// Passes true so the panel asks for confirmation before deleting.
        /// </summary>
        private void DeleteButtonClicked() => _listActions.Delete?.Invoke(_value, true);

        internal enum SharingButtonState
        {
            Share,
            Unshare,
            Receive,
            None
        }

        internal enum TerminationButtonState
        {
            Delete,
            Cancel,
            None
        }

        public override void RefreshScale()
        {
            
        }
    }
}
