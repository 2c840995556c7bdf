/*
 * Drives one row of a file list: the file name, type icon, background material, load progress bar,
 * and the cancel and receive buttons. The row reads its SceneFileInfo and SceneViewManager through
 * the parent ElementObjectBehaviour. Every frame, Update polls the file's state and progress. It
 * shows or hides the progress indicator, and it recalculates the buttons only on state or progress
 * changes. Each toggle of the indicator also refreshes the label, icon and materials. Button
 * clicks hand the current file info to the SceneViewManager.
 */
using System.Linq;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Definitions.UserInterface;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.Hierarchy
{
    using SharingButtonState = CalriNia.ARES.Systems.SceneManagement.SceneViewListItem.SharingButtonState;
    using TerminationButtonState = CalriNia.ARES.Systems.SceneManagement.SceneViewListItem.TerminationButtonState;

    public class FileMenuListItem : MonoBehaviour
    {
        [SerializeField]
        private GameObject[] _deactivatableObjectIfEmpty;
        [SerializeField]
        private TextMeshProUGUI _fileLabel;
        [SerializeField]
        private CalriNiaAction _deleteButton;
        [SerializeField]
        private CalriNiaAction _cancelButton;
        [SerializeField]
        private CalriNiaAction _shareButton;
        [SerializeField]
        private CalriNiaAction _unshareButton;
        [SerializeField]
        private CalriNiaAction _receiveButton;
        [SerializeField]
        private Image _fileIcon;
        [SerializeField]
        private GameObject _pendingIcon;
        [SerializeField]
        private Transform _progressAnchor;
        [SerializeField]
        private GameObject _progressIndicator;
        [SerializeField]
        private Image _backgroundImage;

        private MeshRenderer _progressMeshRenderer;
        private Image _progressImage;
        /// <summary>
        /// Holds the last progress value applied to the bar. It starts at 0, so a load reporting 0
        /// changes nothing until the value moves.
        /// </summary>
        private float _progress;
        private int _mainTexProperty;
        private ElementObjectBehaviour _elementObjectBehaviour;


        /// <summary>
        /// Starts true so the first request to hide the indicator isn't swallowed by
        /// SetProgressIndicator's early return, and the row gets its first UpdateItem.
        /// </summary>
        private bool _onProgress = true;

        private SceneFileInfo _value => _elementObjectBehaviour.SceneFileInfo;
        private SceneViewManager _sceneViewManager => _elementObjectBehaviour.SceneViewManager;

        //Application Logic

        private void Awake()
        {
            // File data comes from this parent component and is read afresh on each access through
            // _value and _sceneViewManager.
            _elementObjectBehaviour = GetComponentInParent<ElementObjectBehaviour>();
            _progressImage = _progressAnchor.GetComponentInChildren<Image>();
            _mainTexProperty = Shader.PropertyToID("_MainTex");

            _deleteButton.SetAction(DeleteButtonClicked);
            _cancelButton.SetAction(CancelButtonClicked);
            _receiveButton.SetAction(ReceiveButtonClicked);
        }

        private void Update()
        {
            // The row polls every frame for state and progress changes.
            ScaleProgress();
        }

        private void ScaleProgress()
        {
            if (_value == null)
            {
                return;
            }

            // Undefined and Loaded hide the indicator and return. Loading, and any state not
            // listed, falls through to show the indicator and track progress.
            switch (_value.CurrentState)
            {
                case ContainerState.Undefined:
                    SetProgressIndicator(false);
                    SetButtonState();
                    return;
                case ContainerState.Loading:
                    // Buttons refresh here only on entering loading, while the indicator is still
                    // hidden. During the load they refresh whenever progress changes.
                    if (!_onProgress)
                    {
                        SetButtonState();
                    }

                    break;
                case ContainerState.Loaded:
                    SetButtonState();
                    SetProgressIndicator(false);
                    return;
            }

            SetProgressIndicator(true);

            float newProgress = _value.CurrentProgress;

            // Skips all work when progress hasn't moved since the last applied value.
            if (Mathf.Approximately(_progress, newProgress))
            {
                return;
            }

            _progress = newProgress;
            SetButtonState();

            // The bar is scaled horizontally by progress, so 0.42 sets the anchor's x scale to
            // 0.42.
            _progressAnchor.localScale = new Vector3(_progress, 1, 1);
        }

        private void SetProgressIndicator(bool value)
        {
            // Does nothing when both the flag and the indicator's active state already match, so
            // the per-frame calls are cheap.
            if (_onProgress == value && _progressIndicator.activeSelf == value)
            {
                return;
            }

            _onProgress = value;

            // Each toggle also refreshes the label, icon and materials, because a state change can
            // alter them.
            UpdateItem();
            _progressAnchor.gameObject.SetActive(value);
            _progressIndicator.SetActive(value);
            _pendingIcon.SetActive(value);
        }

        public void UpdateItem()
        {
            // A missing file info hides every object in _deactivatableObjectIfEmpty and stops; a
            // present one shows them.
            var notNull = _value != null;

            //Set tree elements inactive
            foreach (var deactivatableObject in _deactivatableObjectIfEmpty)
            {
                if (deactivatableObject.activeSelf != notNull)
                {
                    deactivatableObject.SetActive(notNull);
                }
            }

            if (!notNull)
            {
                return;
            }

            // Remote files show the last segment of their source path, split on both separator
            // kinds. For example, Models\Sub/chair.fbx gives chair.fbx.
            var fileName = _value.IsRemoteModel
                ? _value.RemoteModelData.SourceFullDisplayPath.Split('\\', '/').Last()
                : _value.LocalModelData.ImportArgs.File.DisplayName;

            _fileLabel.text = fileName;

            SetMetaDataValues(fileName);
        }

        private void SetMetaDataValues(string fileName)
        {
            if (_sceneViewManager == null)
            {
                return;
            }

            var metaData = _sceneViewManager.SceneFileMetaData;
            // The extension is the text after the last dot, without the dot, so chair.fbx gives
            // fbx. A name with no dot yields the whole name, which falls back to DefaultIcon
            // unless an icon has that key.
            var fileEnding = fileName.Split('.').Last();

            if (!metaData.IconsPerExtension.TryGetValue(fileEnding, out var icon))
            {
                icon = metaData.DefaultIcon;
            }

            _fileIcon.material = icon;

            // The background stays default unless local data is fully loaded. Then a local import
            // is marked as owned and anything else as foreign.
            var backgroundMaterial = metaData.DefaultMaterial;

            // The progress bar material distinguishes a local import from a network transfer.
            if (_value.HasLocalData)
            {
                _progressImage.material = metaData.ImportProgressMaterial;

                if (_value.LocalModelData.CurrentState == ContainerState.Loaded)
                {
                    if (_value.IsLocalImport)
                    {
                        backgroundMaterial = metaData.OwnershipMaterial;
                    }
                    else
                    {
                        backgroundMaterial = metaData.ForeignMaterial;
                    }
                }
            }
            else
            {
                _progressImage.material = metaData.NetworkProgressMaterial;
            }

         
            _backgroundImage.material = backgroundMaterial;
        }

        private void SetButtons(TerminationButtonState termination, SharingButtonState sharing)
        {
            _cancelButton.SetGameObjectActive(termination == TerminationButtonState.Cancel);
            _deleteButton.SetGameObjectActive(termination == TerminationButtonState.Delete);

            // Receive is shown only while sharing is allowed, whatever state was computed.
            bool isSharingEnabled = _sceneViewManager.IsSharingAllowed();

            _receiveButton.SetGameObjectActive(isSharingEnabled && sharing == SharingButtonState.Receive);
        }

        private void SetButtonState()
        {
            var terminationState = TerminationButtonState.None;
            var sharingState = SharingButtonState.None;

            // Cancel applies while progress is in [0, 1). At 0.5 the cancel button shows; at 1.0
            // it doesn't.
            terminationState = _value.CurrentProgress >= 0f && _value.CurrentProgress < 1f
                ? TerminationButtonState.Cancel
                : TerminationButtonState.None;

            // Remote models never offer cancel.
            if (_value.IsRemoteModel)
            {
                terminationState = TerminationButtonState.None;
            }

            // Receive is offered for a remote model that isn't showing progress, when files aren't
            // received automatically.
            if (_value.IsRemoteModel && !_onProgress && !_sceneViewManager.IsAutoReceiveFilesEnabled)
            {
                sharingState = SharingButtonState.Receive;
            }

            SetButtons(terminationState, sharingState);
        }

        private void ReceiveButtonClicked()
        {
            _sceneViewManager.Gui_FileReceived(_value);
        }

        private void CancelButtonClicked()
        {
            _sceneViewManager.CancelImport(_value);
        }

        private void DeleteButtonClicked()
        {
            _sceneViewManager.Gui_DeleteModel(_value);
        }
    }
}
