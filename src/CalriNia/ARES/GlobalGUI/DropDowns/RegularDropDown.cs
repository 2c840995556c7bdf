/*
 * Drives a world-space drop-down whose header is a TextMeshPro text and a mesh icon.
 * InitializeDropDownItems stores the items and one callback per item, hooks the child
 * UpdateDropDownList so a pick reaches ElementSelected, and shows the title item.
 * ShowHideElementList toggles the item list; nothing in this class binds it to a button, so the
 * caller must wire it. While the list is open, listed colliders other than the title collider are
 * disabled, and they return half a second after closing. Pointer clicks and touch starts from the
 * injected mediator close an open list when the check on child objects reports no hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.Input;
using CalriNia.VeldeLin.Core.GUI;
using Microsoft.MixedReality.Toolkit.Input;
using TMPro;
using UnityEngine;
using Zenject;
using Unity.Mathematics;

namespace CalriNia.ARES.GlobalGUI.DropDowns
{
    public class RegularDropDown : CalriNiaGUIElement 
    {
        /// <summary>
        /// Found lazily among children, inactive ones included, by the first
        /// InitializeDropDownItems call.
        /// </summary>
        private UpdateDropDownList _listUpdater;
        [SerializeField] private TextMeshPro _headerText;
        [SerializeField] private MeshRenderer _iconRenderer;
        [SerializeField] private Transform _expandIndicator;
        private Vector3 _rotationExpandMode;
        private Vector3 _rotationCollapseMode;
        /// <summary>
        /// The shader property on the icon material that receives the picked item's Icon texture.
        /// </summary>
        [SerializeField, UnityEngine.Serialization.FormerlySerializedAs("_MainTextureName")] private string _mainTextureName;
        [SerializeField] private GameObject _itemList;
        private bool _isOpen;
        [SerializeField] private DropDownContainer _regularDropDownContainer;
        [SerializeField] private Collider _titleButtonCollider;
        /// <summary>
        /// These colliders are switched off while the list is open. The title collider is skipped
        /// so the title can close the list again.
        /// </summary>
        [SerializeField] private List<Collider> _ignoreCollidersDuringDropDown = new();
        private List<Action> _dropDownItemCallbacks;

        /// <summary>
        /// Zenject fills this before Start, which subscribes to it; OnDestroy removes those
        /// subscriptions.
        /// </summary>
        [Inject] private HandControllerInputMediator _handControllerInputMediator;
        
        public DropDownContainer RegularDropDownContainer
        {
            get { return _regularDropDownContainer; }
            set { _regularDropDownContainer = value; }
        }
        public List<Action> DropdownItemCallbacks
        {
            get { return this._dropDownItemCallbacks; }
            set { _dropDownItemCallbacks = value; }
        }
        
        /// <summary>
        /// Attached to the scrollable list's event as the delegate it holds at initialization time;
        /// handlers added later reach the list only after the next InitializeDropDownItems call.
        /// </summary>
        public event EventHandler<ListItemInstantiatedEventArgs> ScrollableList_ItemInstantiated;
        /// <summary>
        /// Raised after the item's callback, with the picked item and its clamped index.
        /// </summary>
        public event Action<DropDownItemContainer, int> OnDropDownListItemSelected;

        
        void Start() {
            var localRotation = _expandIndicator.localRotation;
            var localEulerAngles = localRotation.eulerAngles;
            _rotationExpandMode = localRotation.eulerAngles;
            // The collapse rotation is the start rotation turned 180 degrees about z; for example,
            // z = 30 gives 210. Opening applies it and closing restores the start rotation.
            _rotationCollapseMode = new Vector3(localEulerAngles.x, localEulerAngles.y, localEulerAngles.z + 180f);
            RegisterInputEvents();        
        }

        private void RegisterInputEvents()
        {
            _handControllerInputMediator.PointerClicked += HandControllerInputMediator_PointerClicked;
            _handControllerInputMediator.TouchStarted += HandControllerInputMediator_TouchStarted;
        }

        private void UnregisterInputEvents()
        {
            _handControllerInputMediator.PointerClicked -= HandControllerInputMediator_PointerClicked;
            _handControllerInputMediator.TouchStarted -= HandControllerInputMediator_TouchStarted;
        }
        private void HandControllerInputMediator_PointerClicked(BaseInputEventData eventData)
        {
            CloseDropdownOnInputAction(eventData);
        }

        private void HandControllerInputMediator_TouchStarted(BaseInputEventData eventData)
        {
            CloseDropdownOnInputAction(eventData);
        }
        private void CloseDropdownOnInputAction(BaseInputEventData eventData)
        {
            bool attachedRaycastHit = IsChildGameObjectTargetedByPointer(eventData);
            
            // Only an open list closes, and only when the pointer check on this drop-down's
            // children reports no hit.
            if (_isOpen == true && attachedRaycastHit == false)
            {
                CloseDropdownList();
            }
        }

        /// <summary>
        /// Every listed collider must be non-null, or this throws. Only the colliders are disabled;
        /// no CalriNiaAction is touched.
        /// </summary>
        private void SaveColliderState() {
            foreach (var ignoredCollider in _ignoreCollidersDuringDropDown) {
                if(ignoredCollider != _titleButtonCollider) {
                    ignoredCollider.enabled = false;
                }
            }
        }

        private void LoadColliderState()
        {
            StartCoroutine(LoadColliderStateRoutine());
        }

        private IEnumerator LoadColliderStateRoutine()
        {
            // needed to avoid input conflicts
            yield return new WaitForSeconds(0.5f);
            EnableIgnoredColliders();
        }

        private void EnableIgnoredColliders()
        {
            // Re-enables every listed collider, including the title collider, which was never
            // disabled and so simply stays on.
            foreach (var ignoredCollider in _ignoreCollidersDuringDropDown)
            {
                ignoredCollider.enabled = true;
            }
        }

        public virtual void ElementSelected(object sender, int selectedIndex) {
            // The title is updated before the callback check, so it shows the pick even when
            // callbacks are missing or mismatched.
            UpdateTitleContent(selectedIndex);
            // Avoid referencing errors after destroying dropdown
            if (DropdownItemCallbacks == null || DropdownItemCallbacks.Count != _regularDropDownContainer.DropDownItems.Count)
            {
                Debug.LogError("Dropdown Item Callbacks not initialized correctly! Abort invoking corresponding callback!");
                return;
            }

            int itemCount = DropdownItemCallbacks.Count;
            // Example: with 4 items, index 9 clamps to 3 and -2 clamps to 0.
            selectedIndex = Mathf.Clamp(selectedIndex, 0, itemCount - 1);
            // A null entry is skipped while the event below still fires; this class keeps no
            // selected index.
            DropdownItemCallbacks[selectedIndex]?.Invoke();
            DropDownItemContainer selectedDropDownItem = _regularDropDownContainer.DropDownItems[selectedIndex];
            OnDropDownListItemSelected?.Invoke(selectedDropDownItem, selectedIndex);
            CloseDropdownList();
        }


        public void UpdateTitleContent(int selectedIndex) {
            int itemCount = _regularDropDownContainer.DropDownItems.Count;
            selectedIndex = Mathf.Clamp(selectedIndex, 0, itemCount - 1);
            var selectedDropDownItem = _regularDropDownContainer.DropDownItems[selectedIndex];
            var localizeStringEvent = _headerText.gameObject.GetComponent<UnityEngine.Localization.Components.LocalizeStringEvent>();
            // A LocalizeStringEvent on the header is enabled only for localized items, so it does
            // not replace plain text with a localized string.
            if (localizeStringEvent)
            {
                if (selectedDropDownItem.UseLocaID == true )
                {
               
                    localizeStringEvent.enabled = true; 
                }
                else
                {
                    localizeStringEvent.enabled = false; 
                }
            }
            
            if (selectedDropDownItem.UseLocaID == true)
            {
                AddLocaIDToLocalizedContent(_headerText.gameObject, selectedDropDownItem.LocalizedString);
            }
            else
            {
                _headerText.text = selectedDropDownItem.Text; // assume is TMP_Text
            }
            
            if (selectedDropDownItem.UseIcon == true)
            {
                // Reading material gives this renderer its own material instance, so the texture
                // change affects this icon only. Items without an icon keep the previous texture.
                _iconRenderer.material.SetTexture(_mainTextureName, selectedDropDownItem.Icon);
            }
        }

        public void InitializeDropDownItems(List<DropDownItemContainer> items, List<Action> callbacks, int titleIndex)
        {
            // Items and callbacks are stored before the count check, so a mismatch keeps the new
            // items without rebuilding the list or the title.
            _regularDropDownContainer.DropDownItems = items;
            _dropDownItemCallbacks = callbacks;
            // Avoid referencing errors after destroying dropdown
            if (_dropDownItemCallbacks == null || _dropDownItemCallbacks.Count != _regularDropDownContainer.DropDownItems.Count)
            {
                Debug.LogError("Dropdown Item Callbacks not initialized correctly! Abort Regular Dropdown Initializazion!");
                return;
            }

            if (_listUpdater == null)
            { 
                _listUpdater = GetComponentInChildren<UpdateDropDownList>(true);
            }
            // Removing and then adding keeps exactly one subscription across repeated calls.
            _listUpdater.ScrollableList.ListItemInstantiatedEvent -= ScrollableList_ItemInstantiated;
            _listUpdater.ScrollableList.ListItemInstantiatedEvent += ScrollableList_ItemInstantiated;
            _listUpdater.UpdateIndex -= ElementSelected;
            _listUpdater.UpdateIndex += ElementSelected;
            _listUpdater.InitializeList(items); 
            // titleIndex is clamped inside UpdateTitleContent.
            UpdateTitleContent(titleIndex);
        }

        public override void OnDestroy()
        {
            // Removes the mediator subscriptions made in Start.
            UnregisterInputEvents();
        }
        
        public void ShowHideElementList()
        {
            if (_isOpen == true)
            {
                CloseDropdownList();
                return;
            }

            OpenDropdownList();
        }
        
        private void OpenDropdownList()
        {
            // Colliders are disabled before the list shows, so the listed objects ignore input
            // while it is open.
            SaveColliderState();
            _itemList.SetActive(true);
            _expandIndicator.localEulerAngles = _rotationCollapseMode;
            _isOpen = true;
        }

        private void CloseDropdownList()
        {
            // A coroutine cannot start on an inactive object. Closing while inactive re-enables the
            // listed colliders at once.
            if (gameObject.activeInHierarchy == true)
            {
                LoadColliderState();
            }
            else
            {
                EnableIgnoredColliders();
            }

            // State changes immediately; the coroutine restores the colliders half a second later.
            _isOpen = false;
            _itemList.SetActive(false);
            _expandIndicator.localEulerAngles = _rotationExpandMode;
        }
    }
}
