/*
 * Drives one row of a scrollable hierarchy list. The row shows either a hierarchy tree node or a
 * scene file entry, depending on the runtime type of Value. Awake hides every action button and
 * wires each one to a handler that passes the row's element to the delegates in the actions
 * container the list assigns. It also re-renders the row when the XR platform changes. UpdateItem
 * sets which buttons are visible from the element type, the model-root flag, the session kind and
 * the remote scene files, then pushes depth and child info to the scaler and the values to the
 * value behaviour. Focus changes are queued and applied one per LateUpdate, and only frames with
 * an empty queue refresh the jump-to-parent icon and the share buttons.
 */
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Platform;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.Isar.Native;
using CalriNia.Services.HierarchyService;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;
using Zenject;

namespace CalriNia.ARES.Systems.Hierarchy
{
    public class ElementObjectBehaviour : MonoBehaviour, IListItem
    {
        private ElementObjectScaler _scaler;
        private ElementObjectValueBehaviour _valueBehaviour;
        /// <summary>
        /// Backing field for IsEnabled; it starts true and changes only through SetEnabled.
        /// </summary>
        private bool _isEnabled = true;
        public GameObject JumpToParentButton;
        public GameObject JumpToParentIcon;
        public CalriNiaAction DeleteObjectAction;
        public CalriNiaAction RealignObjectAction;

        [FormerlySerializedAs("RealignSpaceAction")]
        public CalriNiaAction RealignSpaceByQrAction;

        public CalriNiaAction RealignSpaceManuallyAction;
        public CalriNiaAction ShareObjectAction;
        public CalriNiaAction UnshareObjectAction;

        private FileMenuListItem _fileMenuListItem;
        public GameObject HierarchyTreeGameObject;
        public List<Behaviour> BehavioursToDisable = new();
        public List<GameObject> ObjectsToDisable = new();
        public List<GameObject> ShowableObjects = new();
        /// <summary>
        /// Objects currently reporting focus on this row. Being a set, a repeated registration of
        /// one object counts once, and a single unregister removes it. A non-empty set shows the
        /// jump-to-parent icon for fragment rows.
        /// </summary>
        private readonly HashSet<GameObject> _registeredFocus = new();
        /// <summary>
        /// Pending focus changes, applied in arrival order, one per LateUpdate. A register followed
        /// by an unregister for the same object therefore ends with it removed.
        /// </summary>
        private readonly Queue<RegistrationQueueElement> _registeredElementsQueue = new();

        /// <summary>
        /// Pairs an object with whether it gained focus (true) or lost it (false).
        /// </summary>
        private class RegistrationQueueElement
        {
            public GameObject GameObject;
            public bool HasFocus;

            public RegistrationQueueElement(GameObject obj, bool hasFocus)
            {
                GameObject = obj;
                HasFocus = hasFocus;
            }
        }

        [Inject] private SceneManagement.SceneManagementMediator _sceneManagementMediator;
        private ICalriNiaPlatformProvider _platformProvider;

        /// <summary>
        /// Set by the list to either a HierarchyTreeElement or a SceneFileInfo. The two properties
        /// below cast with "as", so at most one of them is non-null, and any other type leaves both
        /// null.
        /// </summary>
        public object Value { get; set; }

        private HierarchyTreeElement _hierarchyTreeElement => Value as HierarchyTreeElement;
        public SceneManagement.SceneFileInfo SceneFileInfo => Value as SceneManagement.SceneFileInfo;

        private HierarchyElementsActionsContainer _hierarchyActions { get; set; }

        /// <summary>
        /// The setter casts directly, so a container of another type throws InvalidCastException,
        /// while null passes through.
        /// </summary>
        public CalriNiaScrollableListActionsContainer ListItemActionContainer
        {
            get => _hierarchyActions;
            set => _hierarchyActions = (HierarchyElementsActionsContainer)value;
        }

        [Inject]
        public SceneManagement.SceneViewManager SceneViewManager { get; }

        /// <summary>
        /// Returns the element's position in its tree's flat node list by a linear IndexOf. It
        /// returns -1 when the row holds no tree element or the element is not in the list.
        /// </summary>
        private int GetId()
        {
            if (_hierarchyTreeElement != null)
            {
                return _hierarchyTreeElement.HierarchyTree.HierarchyNodes.IndexOf(_hierarchyTreeElement);
            }
            else
                return -1;
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { SetEnabled(value); }
        }

        /// <summary>
        /// Current sizeDelta of the row; _rectTransform is null when the transform is not a
        /// RectTransform.
        /// </summary>
        public Vector2 Scale => _rectTransform.sizeDelta;
        public bool IsDestroyed { get; private set; }
        private RectTransform _rectTransform => transform as RectTransform;

        public bool IsEmpty { get; set; }
        public bool IsMergeButtonActive { get; set; }

        /// <summary>
        /// Expects an ElementObjectScaler on this object and a FileMenuListItem child. The file
        /// menu part stays hidden until ShowItem or UpdateItem picks a file row. The platform
        /// subscription made here is removed in OnDestroy.
        /// </summary>
        private void Awake()
        {
            _scaler = GetComponent<ElementObjectScaler>();
            _valueBehaviour = GetComponentInChildren<ElementObjectValueBehaviour>();
            _fileMenuListItem = GetComponentInChildren<FileMenuListItem>();
            _fileMenuListItem.gameObject.SetActive(false);
            SetButtonsState();

            _platformProvider = CalnoDex
                 .GetService<ICalriNiaPlatformProvider>();

            _platformProvider.XrPlatformChanged += PlatformProvider_XrPlatformChanged;
        }

        /// <summary>
        /// Hides all six action buttons and binds their handlers once. Their visibility is set
        /// afterwards by UpdateModelRootButtonsState and UpdateShareUnShareButtonState.
        /// </summary>
        private void SetButtonsState()
        {
            DeleteObjectAction.SetGameObjectActive(false);
            DeleteObjectAction.SetAction(OnDeleteButtonClicked);
            RealignObjectAction.SetGameObjectActive(false);
            RealignObjectAction.SetAction(OnRealignButtonClicked);
            RealignSpaceByQrAction.SetGameObjectActive(false);
            RealignSpaceByQrAction.SetAction(OnRealignSpaceByQrClicked);
            RealignSpaceManuallyAction.SetGameObjectActive(false);
            RealignSpaceManuallyAction.SetAction(OnRealignSpaceManuallyClicked);
            ShareObjectAction.SetGameObjectActive(false);
            ShareObjectAction.SetAction(OnShareButtonClicked);
            UnshareObjectAction.SetGameObjectActive(false);
            UnshareObjectAction.SetAction(OnUnShareButtonClicked);
        }

        /// <summary>
        /// Unsubscribes so the platform provider stops calling into a destroyed row.
        /// </summary>
        private void OnDestroy()
        {
            _platformProvider.XrPlatformChanged -= PlatformProvider_XrPlatformChanged;
        }

        /// <summary>
        /// The session kind feeds the realign button rules, so the whole row is re-evaluated.
        /// </summary>
        private void PlatformProvider_XrPlatformChanged(object sender, ICalriNiaXRPlatform xrPlatform)
        {
            UpdateItem();
        }

        /// <summary>
        /// Toggles the listed behaviours and objects together with the flag, so they always match
        /// IsEnabled after a set.
        /// </summary>
        private void SetEnabled(bool value)
        {
            _isEnabled = value;
            foreach (var scripts in BehavioursToDisable)
            {
                scripts.enabled = value;
            }

            foreach (var gObj in ObjectsToDisable)
            {
                gObj.SetActive(value);
            }
        }

        /// <summary>
        /// IsDestroyed is set before Unity's Destroy because that removal happens at the end of the
        /// frame, and callers can see meanwhile that the row is going away.
        /// </summary>
        public void Destroy()
        {
            IsDestroyed = true;
            Destroy(gameObject);
        }

        /// <summary>
        /// A request to show is turned into a hide when Value is null. When the row is shown,
        /// exactly one of the tree view and the file menu item is active; a SceneFileInfo value
        /// turns the tree view off and the file menu on. When hidden, those two are left as they
        /// were.
        /// </summary>
        public void ShowItem(bool value)
        {
            if (value)
            {
                if (Value == null)
                {
                    value = false;
                }
            }

            foreach (var gObj in ShowableObjects)
            {
                gObj.SetActive(value);
            }

            if (!value)
            {
                return;
            }

            var isFileMenuItem = SceneFileInfo != null;
            HierarchyTreeGameObject.SetActive(!isFileMenuItem);
            _fileMenuListItem.gameObject.SetActive(isFileMenuItem);
        }

        /// <summary>
        /// File rows hand off to FileMenuListItem and return, and rows holding neither type do
        /// nothing. Tree rows update the buttons and then the scaler. A sticky note counts as
        /// having children, so depth 2 with ChildCount 0 still calls
        /// UpdateHasChildrenAndDepth(true, 2) and shows the collapse button.
        /// </summary>
        public void UpdateItem()
        {
            var isFileMenu = SceneFileInfo != null;
            if (isFileMenu)
            {
                if (!_fileMenuListItem.gameObject.activeSelf)
                {
                    _fileMenuListItem.gameObject.SetActive(true);
                }

                _fileMenuListItem.UpdateItem();
                return;
            }

            if (_hierarchyTreeElement == null)
            {
                return;
            }

            UpdateModelRootButtonsState();
            UpdateJumpToParentButtonState();

            var indent = _hierarchyTreeElement.DepthInHierarchy;
            var hasChildren = _hierarchyTreeElement.ChildCount > 0;
            var isStickyNote = _hierarchyTreeElement.HierarchyTreeElementType == HierarchyTreeElementType.StickyNote;
            _scaler.UpdateHasChildrenAndDepth(isStickyNote || hasChildren, indent);

            var id = GetId();
            _valueBehaviour.ShowValues(id, _hierarchyTreeElement);
        }

        /// <summary>
        /// The button is shown only for a fragment that is not the first root of its tree.
        /// </summary>
        private void UpdateJumpToParentButtonState()
        {
            if (_hierarchyTreeElement == null)
            {
                return;
            }

            var isFragment = _hierarchyTreeElement.HierarchyTreeElementType == HierarchyTreeElementType.Fragment;
            var isRoot = _hierarchyTreeElement.HierarchyTree.Roots[0] == _hierarchyTreeElement;
            if (isFragment && !isRoot)
            {
                JumpToParentButton.SetActive(true);
            }
            else
            {
                JumpToParentButton.SetActive(false);
            }
        }

        /// <summary>
        /// A session counts as local when the remote device type is None. A fragment model root is
        /// deletable only if no remote scene file uses its tree, and Transformed, Partial and
        /// Merged nodes are always deletable. Realigning the object needs a local fragment model
        /// root, and QR realign needs an anchor in a local session. Manual realign needs only an
        /// anchor, so an anchor in a remote session shows the manual button but not the QR one.
        /// </summary>
        private void UpdateModelRootButtonsState()
        {
            if (_hierarchyTreeElement == null)
            {
                return;
            }

            var isLocalSession = _platformProvider.MixedRealityPlatform.RemoteDeviceType == IsarDeviceType.None;
            var isAnchor = _hierarchyTreeElement.HierarchyTreeElementType == HierarchyTreeElementType.Anchor;
            var isFragment = _hierarchyTreeElement.HierarchyTreeElementType == HierarchyTreeElementType.Fragment;
            var isPartialScene = _hierarchyTreeElement.HierarchyTreeElementType is HierarchyTreeElementType.Transformed
                or HierarchyTreeElementType.Partial or HierarchyTreeElementType.Merged;

            var isModelRoot = _hierarchyTreeElement.IsModelRoot;

            var deleteActionValue = false;
            if (isFragment && isModelRoot)
            {
                deleteActionValue = !_sceneManagementMediator.GetRemoteSceneFiles()
                     .Any(i => i.Tree == _hierarchyTreeElement.HierarchyTree);
            }
            else if (isPartialScene)
            {
                deleteActionValue = true;
            }

            var realignActionValue = isFragment && isModelRoot && isLocalSession;
            var realignQrActionValue = isAnchor && isLocalSession;
            var realignManualActionValue = isAnchor;

            DeleteObjectAction.SetGameObjectActive(deleteActionValue);
            RealignObjectAction.SetGameObjectActive(realignActionValue);
            RealignSpaceByQrAction.SetGameObjectActive(realignQrActionValue);
            RealignSpaceManuallyAction.SetGameObjectActive(realignManualActionValue);
        }

        /// <summary>
        /// Runs on every LateUpdate with an empty focus queue. Both buttons stay hidden unless the
        /// row is a fragment model root, auto-share is off, a matching local scene file exists and
        /// sharing is allowed. In that case exactly one shows: share when RemoteModelData is null,
        /// unshare otherwise.
        /// </summary>
        private void UpdateShareUnShareButtonState()
        {
            if (_hierarchyTreeElement == null)
            {
                return;
            }

            var isFragment = _hierarchyTreeElement.HierarchyTreeElementType == HierarchyTreeElementType.Fragment;
            var isModelRoot = _hierarchyTreeElement.IsModelRoot;

            var isAutoShareEnabled = SceneViewManager.IsAutoShareFilesEnabled;
            if (!isFragment || !isModelRoot || isAutoShareEnabled)
            {
                DisableShareUnShareButtons();
                return;
            }

            var sceneFile = FindLocalSceneFile();

            var isExistingSceneFile = sceneFile != null;
            var isSharingAllowed = SceneViewManager.IsSharingAllowed();
            if (!isExistingSceneFile || !isSharingAllowed)
            {
                DisableShareUnShareButtons();
                return;
            }

            var shareActionValue = sceneFile.RemoteModelData == null;
            var unShareActionValue = sceneFile.RemoteModelData != null;

            ShareObjectAction.SetGameObjectActive(shareActionValue);
            UnshareObjectAction.SetGameObjectActive(unShareActionValue);
        }

        /// <summary>
        /// Matches the local scene file whose first local model root has the same Unity instance ID
        /// as the ModelNode of this tree's first root. The "?." skips files with no roots, and the
        /// result is null when nothing matches.
        /// </summary>
        private SceneManagement.SceneFileInfo FindLocalSceneFile()
        {
            return _sceneManagementMediator.GetLocalSceneFiles()
                 .FirstOrDefault(i => i.LocalModelData.Roots.FirstOrDefault()?.GetInstanceID() ==
                                      _hierarchyTreeElement.HierarchyTree.Roots[0].ModelNode.GetInstanceID());
        }

        private void DisableShareUnShareButtons()
        {
            ShareObjectAction.SetGameObjectActive(false);
            UnshareObjectAction.SetGameObjectActive(false);
        }

        /// <summary>
        /// Each handler passes this row's element to its delegate. The "?." makes an unset delegate
        /// a no-op, but the container itself must be assigned through ListItemActionContainer
        /// first.
        /// </summary>
        private void OnDeleteButtonClicked()
        {
            _hierarchyActions.DeleteObject?.Invoke(_hierarchyTreeElement);
        }

        private void OnRealignButtonClicked()
        {
            _hierarchyActions.RealignObject?.Invoke(_hierarchyTreeElement);
        }

        private void OnShareButtonClicked()
        {
            // If no local file matches, null is passed on.
            var sceneFile = FindLocalSceneFile();

            SceneViewManager.Gui_ShareFileButtonClicked(sceneFile);
        }

        private void OnUnShareButtonClicked()
        {
            var sceneFile = FindLocalSceneFile();

            SceneViewManager.Gui_StopSharingFileButtonClicked(sceneFile);
        }

        /// <summary>
        /// Space realignment is not tied to an element, so no argument is passed.
        /// </summary>
        private void OnRealignSpaceByQrClicked()
        {
            _hierarchyActions.RealignSpaceByQr?.Invoke();
        }

        private void OnRealignSpaceManuallyClicked()
        {
            _hierarchyActions.RealignSpaceManually?.Invoke();
        }

        /// <summary>
        /// Entry points for the row's UI controls. Like the button handlers, they forward the
        /// element to the container's delegates.
        /// </summary>
        public void ToggleCollapseState()
        {
            _hierarchyActions.ToggleCollapsedStatus?.Invoke(_hierarchyTreeElement);
        }

        public void ToggleActiveState()
        {
            _hierarchyActions.ToggleActiveState?.Invoke(_hierarchyTreeElement);
        }

        public void ToggleSelection()
        {
            _hierarchyActions.ToggleSelection?.Invoke(_hierarchyTreeElement);
        }

        public void RemoveFromMerge()
        {
            _hierarchyActions.RemoveFromMerge?.Invoke(_hierarchyTreeElement);
        }

        public void JumpToParent()
        {
            _hierarchyActions.JumpToParent?.Invoke(_hierarchyTreeElement);
        }

        /// <summary>
        /// Passes the row's current size with the default scroll value, so the scaler recomputes
        /// with a horizontal scroll of 0.
        /// </summary>
        public void RefreshScale()
        {
            _scaler.SetHorizontalScrollValue(Scale);
        }

        /// <summary>
        /// While focus changes are pending, one is applied per frame and the other refreshes are
        /// skipped, so three queued changes delay the icon and share refresh by three frames.
        /// </summary>
        private void LateUpdate()
        {
            if (_registeredElementsQueue.Count > 0)
            {
                UpdateFocus();
                return;
            }

            UpdateJumpToParentIcon();
            UpdateShareUnShareButtonState();
        }

        /// <summary>
        /// Adds or removes a single queued object according to its HasFocus flag.
        /// </summary>
        private void UpdateFocus()
        {
            var toBeRegistered = _registeredElementsQueue.Dequeue();
            if (toBeRegistered.HasFocus)
            {
                _registeredFocus.Add(toBeRegistered.GameObject);
            }
            else
            {
                _registeredFocus.Remove(toBeRegistered.GameObject);
            }
        }

        /// <summary>
        /// Only fragment rows that have a ParentModelNode get the icon. It is switched only when
        /// its active state differs from "any focus registered", which avoids calling SetActive on
        /// every frame.
        /// </summary>
        private void UpdateJumpToParentIcon()
        {
            if (_hierarchyTreeElement == null)
            {
                return;
            }

            if (_hierarchyTreeElement.HierarchyTreeElementType != HierarchyTreeElementType.Fragment)
            {
                return;
            }

            if (_registeredFocus.Count > 0 != JumpToParentIcon.activeSelf && _hierarchyTreeElement != null
                                                                          && _hierarchyTreeElement.ParentModelNode)
            {
                JumpToParentIcon.SetActive(_registeredFocus.Count > 0);
            }
        }

        /// <summary>
        /// Both methods only enqueue; the change takes effect in a later LateUpdate.
        /// </summary>
        public void RegisteredFocus(GameObject obj)
        {
            _registeredElementsQueue.Enqueue(new RegistrationQueueElement(obj, true));
        }

        public void UnregisterFocus(GameObject obj)
        {
            _registeredElementsQueue.Enqueue(new RegistrationQueueElement(obj, false));
        }
    }
}
