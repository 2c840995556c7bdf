/*
 * Drives a canvas drop-down: a title button opens and closes an item list, a scrollable list
 * reports picks, and the picked item's text or localized string and sprite are copied into the
 * header. Callers load items through an InitializeDropDownItems overload. Each item is paired with
 * one callback by index, and the child UpdateDropDownList is hooked so that a pick reaches
 * ElementSelected. While the list is open, the listed colliders and the CalriNiaAction on their
 * objects are switched off; they come back half a second after closing. Pointer clicks and touch
 * starts from the injected mediator close an open list, unless they hit a UiPanel-layer object or
 * the pointer check on child objects reports a hit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.Input;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.Input;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Localization.Components;
using UnityEngine.UI;
using Zenject;

namespace CalriNia.ARES.GlobalGUI.DropDowns
{
    public class CanvasRegularDropDown : CalriNiaGUIElement
    {
        /// <summary>
        /// Start binds this action to ShowHideElementList, so pressing the title opens or closes
        /// the list.
        /// </summary>
        [SerializeField] private CalriNiaAction _titleButtonAction;
        [SerializeField] private TextMeshProUGUI _headerText;
        [SerializeField] private Image _headerImage;
        [SerializeField] private RectTransform _expandIndicator;
        [SerializeField] private GameObject _itemList;
        [SerializeField] private DropDownContainer _regularDropDownContainer;
        [SerializeField] private Collider _titleButtonCollider;
        /// <summary>
        /// Found lazily among children, inactive ones included, on the first
        /// InitializeDropDownItems call; null until then.
        /// </summary>
        private UpdateDropDownList _listUpdater;
        /// <summary>
        /// These are disabled while the list is open so presses cannot land on them. The title
        /// button collider is skipped when disabling.
        /// </summary>
        [SerializeField] private List<Collider> _ignoreCollidersDuringDropDown = new List<Collider>();
        /// <summary>
        /// Start stores the indicator's starting rotation here and the same rotation turned 180
        /// degrees about z in _rotationCollapseMode; opening applies the second and closing
        /// restores the first.
        /// </summary>
        private Vector3 _rotationExpandMode;
        private Vector3 _rotationCollapseMode;
        private bool _isOpen = false;
        /// <summary>
        /// Holds one callback per item, matched to the container's items by index; ElementSelected
        /// refuses to run callbacks when the two counts differ.
        /// </summary>
        private List<Action> _dropDownItemCallbacks;
        private HandControllerInputMediator _handControllerInputMediator;
        /// <summary>
        /// Set to the title index by InitializeDropDownItems and to the clamped picked index by
        /// ElementSelected.
        /// </summary>
        public int SelectedDropDownItemIndex { get; private set; }
        public DropDownItemContainer SelectedDropDownItem
        {
            // Indexes whatever item list was set last with the stored index.
            get { return _regularDropDownContainer.DropDownItems[SelectedDropDownItemIndex]; }
        }

        public List<Collider> IgnoreCollidersDuringDropDown
        {
            get { return _ignoreCollidersDuringDropDown; }
            set { SetColliders(value); }
        }

        public DropDownContainer RegularDropDownContainer
        {
            get { return _regularDropDownContainer; }
            set { _regularDropDownContainer = value; }
        }
        public List<Action> DropdownItemCallbacks
        {
            get { return _dropDownItemCallbacks; }
            set { _dropDownItemCallbacks = value; }
        }

        public Collider TitleButtonCollider
        {
            get { return _titleButtonCollider;}
        }

        /// <summary>
        /// Forwarded to the scrollable list's ListItemInstantiatedEvent during initialization.
        /// Inside this class the event name yields its current delegate, so handlers added here
        /// afterwards reach the list only after the next initialization.
        /// </summary>
        public event EventHandler<ListItemInstantiatedEventArgs> ScrollableList_ItemInstantiated;
        /// <summary>
        /// Raised after the item's own callback, with the picked item and its clamped index.
        /// </summary>
        public event Action<DropDownItemContainer, int> OnDropDownListItemSelected;

        // has to be public so zenject can access it
        [Inject]
        public void Inject(HandControllerInputMediator handControllerInputMediator)
        {
            // Must run before Start, because Start subscribes to this mediator.
            _handControllerInputMediator = handControllerInputMediator;
        }


        void Start()
        {
            var localRotation = _expandIndicator.localRotation;
            var localEulerAngles = localRotation.eulerAngles;
            _rotationExpandMode = localRotation.eulerAngles;
            // Example: an indicator at z = 90 gives a collapse-mode z of 270.
            _rotationCollapseMode = new Vector3(localEulerAngles.x, localEulerAngles.y, localEulerAngles.z + 180f);
            _titleButtonAction.SetAction(ShowHideElementList);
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
            // Takes the first poke pointer of the input source. If there is no poke pointer or it
            // has no hit, the target is null and the layer check below is skipped.
            var pointerTarget = eventData.InputSource.Pointers.FirstOrDefault(pointer => pointer is PokePointer)?.Result?.CurrentPointerTarget;

            // Touches on a UiPanel-layer object never close the list. NameToLayer returns -1 for
            // an unknown layer name, which matches no object.
            if (pointerTarget != null && pointerTarget.layer == LayerMask.NameToLayer("UiPanel"))
            {
                return;
            }

            bool attachedRaycastHit = IsChildGameObjectTargetedByPointer(eventData);
            // Only an open list closes here, and only when the pointer check on this drop-down's
            // children reports no hit.
            if (_isOpen == true && attachedRaycastHit == false)
            {
                CloseDropdown();
            }
        }

        private void SetColliders(List<Collider> colliders)
        {
            // Replaces the list reference itself. If this happens while the list is open, closing
            // re-enables the new list's colliders, not the ones disabled on open.
            _ignoreCollidersDuringDropDown = colliders;
        }

        private void SaveColliderState()
        {
            foreach (var ignoredCollider in _ignoreCollidersDuringDropDown)
            {
                if (ignoredCollider == null)
                {
                    MonoBehaviour.print("ignoredCollider is null");
                    continue;
                }

                // The title collider stays active so the same button can close the list again.
                if (ignoredCollider != TitleButtonCollider)
                {
                    // Besides the collider, an CalriNiaAction on the same object is disabled
                    // without changing its visuals.
                    ignoredCollider.enabled = false;
                    // fuer hgui component auf false
                    SetEnable(ignoredCollider, false);

                }
            }
        }

        private void SetEnable(Collider collider, bool isEnable)
        {
            if (collider == null)
            {
                MonoBehaviour.print("collider is null");
                return;
            }

            // Only an CalriNiaAction on the collider's own GameObject is toggled, not one on a
            // parent or child.
            var hoLiLightAction = collider.GetComponent<CalriNiaAction>();
            if (hoLiLightAction != null)
            {
                hoLiLightAction.SetEnableWithoutVisuals(isEnable);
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
            // Re-enables every non-null listed collider and its CalriNiaAction. This includes the
            // title button's, which was never disabled.
            foreach (var ignoredCollider in _ignoreCollidersDuringDropDown)
            {
                if (ignoredCollider == null)
                {
                    MonoBehaviour.print("ignoredCollider is null");
                    continue;
                }
                ignoredCollider.enabled = true;
                SetEnable(ignoredCollider, true);
            }
        }

        public void ElementSelected(object sender, int selectedIndex)
        {
            // The header is updated before the callback check, so it shows the pick even when
            // callbacks are missing or mismatched.
            UpdateTitleContent(selectedIndex);
            // Avoid referencing errors after destroying dropdown
            if (DropdownItemCallbacks == null || DropdownItemCallbacks.Count != _regularDropDownContainer.DropDownItems.Count)
            {
                Debug.LogError("Dropdown Item Callbacks not initialized correctly! Abort invoking corresponding callback!");
                return;
            }

            int itemCount = DropdownItemCallbacks.Count;
            // Clamping keeps an out-of-range index inside the list: with 3 items, 5 becomes 2 and
            // -1 becomes 0.
            selectedIndex = Mathf.Clamp(selectedIndex, 0, itemCount - 1);
            // A null entry in the callback list is skipped; the event below still fires.
            DropdownItemCallbacks[selectedIndex]?.Invoke();
            DropDownItemContainer selectedDropDownItem = _regularDropDownContainer.DropDownItems[selectedIndex];
            OnDropDownListItemSelected?.Invoke(selectedDropDownItem, selectedIndex);
            SelectedDropDownItemIndex = selectedIndex;
            CloseDropdown();
        }


        public void UpdateTitleContent(int selectedIndex)
        {
            int itemCount = _regularDropDownContainer.DropDownItems.Count;
            // Uses the same clamp as ElementSelected, so any index shows some item.
            selectedIndex = Mathf.Clamp(selectedIndex, 0, itemCount - 1);
            var selectedDropDownItem = _regularDropDownContainer.DropDownItems[selectedIndex];

            LocalizeStringEvent localizeStringEvent = null;
            if (_headerText != null)
            {
                localizeStringEvent = _headerText.gameObject.GetComponent<LocalizeStringEvent>();
            }

            // A LocalizeStringEvent on the header stays on only for localized items, so it does
            // not put a localized string over plain text.
            if (localizeStringEvent != null)
            {
                localizeStringEvent.enabled = selectedDropDownItem.UseLocaID;
            }

            if (selectedDropDownItem.UseLocaID == true)
            {
                AddLocaIDToLocalizedContent(_headerText.gameObject, selectedDropDownItem.LocalizedString);
            }
            else
            {
                _headerText.text = selectedDropDownItem.Text;
            }

            // An item without an icon leaves the header sprite from the previous pick in place.
            if (selectedDropDownItem.UseIcon == true)
            {
                if (_headerImage != null)
                {
                    _headerImage.sprite = selectedDropDownItem.IconSprite;
                }
                else
                {
                    MonoBehaviour.print("_headerImage is null");
                }
            }
        }


        public void InitializeDropDownItems(List<DropDownItemContainer> items, List<Action> callbacks, int titleIndex)
        {
            // Items and callbacks are stored before the count check. On a mismatch the new items
            // are kept, but the list, title and index are not refreshed.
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
            // Removing before adding keeps a single subscription when this method runs more than
            // once.
            _listUpdater.ScrollableList.ListItemInstantiatedEvent -= ScrollableList_ItemInstantiated;
            _listUpdater.ScrollableList.ListItemInstantiatedEvent += ScrollableList_ItemInstantiated;
            _listUpdater.UpdateIndex -= ElementSelected;
            _listUpdater.UpdateIndex += ElementSelected;
            _listUpdater.InitializeList(items);
            // The title shows titleIndex, clamped inside UpdateTitleContent.
            UpdateTitleContent(titleIndex);
            SelectedDropDownItemIndex = titleIndex;
        }

        public void InitializeDropDownItems(List<DropDownItemContainer> items, Action<int> callback = null, int titleIndex = 0)
        {
            // Wraps the single int callback into one action per item so the list-based overload
            // can pair them by index. A null callback still yields a full-length list of no-op
            // actions, which passes the count check.
            var actionList = new List<Action>();
            for (int i = 0; i < items.Count; i++)
            {
                // A for loop shares one variable i across iterations. Capturing i directly would
                // make every action pass items.Count; with 3 items, that is the value 3.
                int newIndex = i;
                actionList.Add(() => callback?.Invoke(newIndex));
            }
            InitializeDropDownItems(items, actionList, titleIndex);
        }

        public void InitializeDropDown(Action<DropDownItemContainer, int> itemSelectedAction)
        {
            // Reuses the items already held in the serialized container, with no item callback and
            // title index 0.
            var items = RegularDropDownContainer.DropDownItems;
            InitializeDropDownItems(items);
            // Each call adds the handler again, so two calls invoke it twice per pick.
            OnDropDownListItemSelected += itemSelectedAction;
        }

        public override void OnDestroy()
        {
            // Removes the mediator subscriptions made in Start, so the mediator keeps no delegates
            // pointing at this destroyed object.
            UnregisterInputEvents();
        }

        public void ShowHideElementList()
        {
            if (_isOpen == true)
            {
                CloseDropdown();
                return;
            }

            OpenDropdown();
        }

        private void OpenDropdown()
        {
            // Colliders are disabled before the list appears, so the listed objects do not react
            // while it is shown.
            SaveColliderState();
            _itemList.SetActive(true);
            _expandIndicator.localEulerAngles = _rotationCollapseMode;
            _isOpen = true;
        }

        private void CloseDropdown()
        {
            // A coroutine cannot start on an inactive object. When the drop-down is closed while
            // inactive, the listed colliders are re-enabled at once.
            if (gameObject.activeInHierarchy == true)
            {
                LoadColliderState();
            }
            else
            {
                foreach (var ignoredCollider in _ignoreCollidersDuringDropDown)
                {
                    if (ignoredCollider == null)
                    {
                        continue;
                    }
                    ignoredCollider.enabled = true;
                    SetEnable(ignoredCollider, true);
                }
            }

            // State resets immediately, even though the colliders come back half a second later.
            _isOpen = false;
            _itemList.SetActive(false);
            _expandIndicator.localEulerAngles = _rotationExpandMode;
        }

        public void IntializeDropDownItemsForHandSettingMenu(List<DropDownItemContainer> items, Action<int, CanvasRegularDropDown> callbackPerDropdown = null, int titleIndex = 0)
        {
            var actionList = new List<Action>();
            for (int i = 0; i < items.Count; i++)
            {
                int newIndex = i;
                // Passing this lets one callback shared by several drop-downs tell which one was
                // picked from. newIndex is copied for the same closure reason as in the
                // Action<int> overload.
                actionList.Add(() => callbackPerDropdown?.Invoke(newIndex, this));
            }
            InitializeDropDownItems(items, actionList, titleIndex);
        }
    }
}
