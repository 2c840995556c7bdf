/*
 * Shows a long list of data through a fixed set of reused item slots, created from one prefab and
 * sized to fit the content field's height. UpdateListItems copies the data, creates any missing
 * slots, and fills them with the window that starts at a given index. The scroll buttons,
 * ScrollListItems and the scrollbars move that window later. Scrollbar events only record a
 * target, and Update applies it on the next frame. Update also reruns scrollbar setup and sizing
 * each frame, and finishes layout and item updates a few frames after new slots appear. Horizontal
 * scrolling is passed to child components of each slot rather than moving the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CalriNia.VeldeLin.Definitions;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.VeldeLin.Utilities.TypeUtils;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    public class AresScrollableList : MonoBehaviour
    {
        [SerializeField]
        [Header ("Rect attributes")]
#pragma warning disable 1573
        private Vector2 _rectScale = new Vector2 (100f, 100f);

        [SerializeField]
        private float _paddingSize = 5f;
#pragma warning restore 1573

        [SerializeField]
        [Header ("Scrolling attributes")]
#pragma warning disable 1573
        private ScrollbarSupport _supportedScrollbars = ScrollbarSupport.Both;

        [SerializeField]
        private float _scrollbarThickness = 10f;

        [SerializeField]
        private bool _showScrollSupportWithLessElements = true;

        [SerializeField]
        [Header ("Vertical scrolling")]
        private float _verticalScrollSpeed = 10f;

        [Header ("Horizontal scrolling")]
        [SerializeField]
        private float _horizontalScrollSpeed = 10f;
#pragma warning restore 1573
        /// <summary>
        /// Starts at infinity so the first ScaleScrollabeList call never matches it and always
        /// performs the layout.
        /// </summary>
        private Vector2 _previousScale = Vector2.positiveInfinity;
        /// <summary>
        /// Reused slots; each holds one element of the visible window and is flagged IsEmpty when
        /// it holds none.
        /// </summary>
        private List<IListItem> _instancedListItems = new List<IListItem> ();
        /// <summary>
        /// Snapshot of the last data passed to UpdateListItems; the scroll buttons and
        /// ScrollListItems cut their windows from it.
        /// </summary>
        private List<object> _allElements = new List<object> ();
        /// <summary>
        /// Pending vertical target recorded by the scrollbar handler and applied in Update; -1
        /// means nothing is pending.
        /// </summary>
        private int _currentVerticalId = -1;
        /// <summary>
        /// Same pending scheme for horizontal scrolling, with -1 as the empty marker.
        /// </summary>
        private float _currentHorizontalId = -1f;
        /// <summary>
        /// Gathered from every slot created in GenerateEmptyListItems; each receives the horizontal
        /// scroll offset.
        /// </summary>
        private List<IScrollableListHorizontalItem> _horizontalScrollItems = new List<IScrollableListHorizontalItem> ();
        /// <summary>
        /// Number of Update frames DelayedRescale waits after a reset before rerunning the layout.
        /// </summary>
        private int _delayedRescaleFrames = 2;

        /// <summary>
        /// Raised by ScrollVerticalValueAbsolute after the window has moved.
        /// </summary>
        public event EventHandler<VerticalScrollUpdateIDEventArgs> VerticalScrolled;
        /// <summary>
        /// Raised once for each slot created in GenerateEmptyListItems.
        /// </summary>
        public event EventHandler<ListItemInstantiatedEventArgs> ListItemInstantiatedEvent;
        /// <summary>
        /// Invoked for a filled slot only while item updates are not deferred.
        /// </summary>
        public System.Action<ListItemInstantiatedEventArgs> IntializeRemoveFromMergeButton;

        public Vector2 RectScale { get => _rectScale; set => _rectScale = value; }
        public RectTransform ContentList => _contentList;
        public float PaddingSize => _paddingSize;
        public RectTransform ContentField => _contentField;
        public bool IsTwoColumnContentField => _isTwoColumnContentField;
        public ScrollbarSupport SupportedScrollbars => _supportedScrollbars;
        public float ScrollbarThickness => _scrollbarThickness;

        public bool ShowScrollSupportWithLessElements { get => _showScrollSupportWithLessElements; set => _showScrollSupportWithLessElements = value; }

        /// <summary>
        /// Index in the data of the first visible element; set to -1 on enable when no slots exist.
        /// </summary>
        public int CurrentID { get; private set; }
        public int OriginalItemCount { get; private set; }
        private int _targetItemCount => TargetItemCount;
        /// <summary>
        /// Recomputed on every read from the content field's current height, so it follows layout
        /// changes.
        /// </summary>
        public int TargetItemCount => SetTargetItemCount ();
        /// <summary>
        /// Highest valid start index: 20 elements and 5 slots give 15. It is negative when there
        /// are fewer elements than slots, which the scroll-down methods clamp to zero.
        /// </summary>
        public int LastScrollId => OriginalItemCount - TargetItemCount;
        public float MaxHorizontalScrollValue { get; set; }
        public int VisibleItemCount => TargetItemCount - 1;

        public CalriNiaScrollableListActionsContainer ListItemActionContainer { get; set; }

        public IScrollbar VerticalScrollbar => _verticalScrollbar;

        private VerticalLayoutGroup _verticalLayoutGroup;

        public IScrollbar HorizontalScrollbar => _horizontalScrollbar;

        public MonoBehaviour ListItemPrefab => _listItemPrefab;

        /// <summary>
        /// Compared in ScaleScrollabeList; a mismatch forces rescaling even when RectScale is
        /// unchanged.
        /// </summary>
        private ScrollbarState _oldState, _newState;

        /// <summary>
        /// Inner size after scrollbars and padding are removed, passed to horizontal items as the
        /// viewport size.
        /// </summary>
        private Vector2 _contentSize;

        [SerializeField]
        private bool _updateScrollbarUi;

        private IListItem _listItemInterfaceFromPrefab;

        /// <summary>
        /// Frames counted since the last reset; DelayedRescale acts once this reaches
        /// _delayedRescaleFrames.
        /// </summary>
        private int _delayedRescale = 0;
        /// <summary>
        /// Set when new slots are created, so item updates wait for the next Update instead of
        /// running during the fill.
        /// </summary>
        private bool _delayedUpdate;

        private bool IsScrollbarSupported ()
        {
            return SupportedScrollbars != ScrollbarSupport.None;
        }

        public bool IsHorizontalScrollSupported => _supportedScrollbars == ScrollbarSupport.Both || _supportedScrollbars == ScrollbarSupport.Horizontal;
        public bool IsVerticalScrollSupported => _supportedScrollbars == ScrollbarSupport.Both || _supportedScrollbars == ScrollbarSupport.Vertical;

        public List<IListItem> ListItems => _instancedListItems;

        /// <summary>
        /// Shows each scrollbar only when its axis is supported and the content calls for it. It
        /// then records the result in _newState, so ScaleScrollabeList can react to a bar appearing
        /// or disappearing.
        /// </summary>
        private void SetupScrollSupport ()
        {
            if (!IsScrollbarSupported ())
            {
                HorizontalScrollbar?.SetActive (false);
                VerticalScrollbar?.SetActive (false);
                return;
            }

            bool canScrollVertical = CheckIfTooFewElementsForVerticalBar ();
            bool canScrollHorizontal = CheckIfTooFewElementsForHorizontalBar ();

            HorizontalScrollbar?.SetActive (IsHorizontalScrollSupported && canScrollHorizontal);
            VerticalScrollbar?.SetActive (IsVerticalScrollSupported && canScrollVertical);

            EnableOrDisableScrollButtons ();

            _newState.HorizontalbarActive = HorizontalScrollbar.IsActive;

            _newState.AbsoluteVerticalbarActive = VerticalScrollbar.IsActive;
        }

        /// <summary>
        /// The scroll buttons follow only the serialized flag and vertical support; the amount of
        /// content does not affect them.
        /// </summary>
        private void EnableOrDisableScrollButtons ()
        {
            if (_showScrollButtons&&IsVerticalScrollSupported)
            {
                _scrollUpElementButton?.SetGameObjectActive (true);
                _scrollUpPageButton?.SetGameObjectActive (true);
                _scrollDownElementButton?.SetGameObjectActive (true);
                _scrollDownPageButton?.SetGameObjectActive (true);
            }
            else
            {
                _scrollUpElementButton?.SetGameObjectActive (false);
                _scrollUpPageButton?.SetGameObjectActive (false);
                _scrollDownElementButton?.SetGameObjectActive (false);
                _scrollDownPageButton?.SetGameObjectActive (false);
            }
        }

        /// <summary>
        /// True means the vertical bar may show: always when the flag is set, otherwise only when
        /// there are more elements than slots or no slots exist yet.
        /// </summary>
        private bool CheckIfTooFewElementsForVerticalBar ()
        {
            return _showScrollSupportWithLessElements||OriginalItemCount>TargetItemCount||_instancedListItems==null||_instancedListItems.Count==0;
        }

        /// <summary>
        /// In play mode the bar may show before any slots exist or once a slot has a horizontal
        /// child. In edit mode the prefab is inspected instead, with a warning when horizontal
        /// scrolling is configured but the prefab lacks it. With no prefab the result is true.
        /// </summary>
        private bool CheckIfTooFewElementsForHorizontalBar ()
        {
            bool canScrollHorizontal = false;
            if (Application.isPlaying)
            {
                canScrollHorizontal = _instancedListItems==null||_instancedListItems.Count==0||_horizontalScrollItems.Count>0;
            }
            else if (ListItemPrefab)
            {
                canScrollHorizontal = ListItemPrefab.GetComponentInChildren<IScrollableListHorizontalItem> ()!=null;
                bool isScrollableListHorizontalScrollingSetup = SupportedScrollbars==ScrollbarSupport.Both||SupportedScrollbars==ScrollbarSupport.Horizontal;
                if (!canScrollHorizontal&&isScrollableListHorizontalScrollingSetup)
                {
                    Debug.LogWarning ("Scroll list item don't support horizontal scrolling, but scrollbars are set with horizontal.", this);
                }
            }
            else
            {
                canScrollHorizontal = true;
            }

            return canScrollHorizontal;
        }

        /// <summary>
        /// Skips all work unless RectScale or the scrollbar state changed. Example: scale (300,
        /// 200), both bars active and thickness 10 give a content list of 290 by 190. With padding
        /// 5 on both axes, the field's sizeDelta is (-5, -5) and _contentSize is (285, 185).
        /// </summary>
        private void ScaleScrollabeList ()
        {
            if (_previousScale==RectScale&&_oldState==_newState)
            {
                return;
            }

            // Negative sizes from the inspector are made positive before use.
            _rectScale.x = Mathf.Abs (RectScale.x);
            _rectScale.y = Mathf.Abs (RectScale.y);

            // Stored before the layout runs so the next call can tell whether the bar state
            // changed again.
            _oldState = _newState;

            Vector2 contentListScale = RectScale;
            if (HorizontalScrollbar!=null)
            {
                contentListScale.y -= HorizontalScrollbar.IsActive ? ScrollbarThickness : 0f;
            }

            if (VerticalScrollbar!=null)
            {
                contentListScale.x -= VerticalScrollbar.IsActive ? ScrollbarThickness : 0f;
            }

            ContentList.sizeDelta = contentListScale;

            // Padding is removed only along axes that can scroll.
            float paddingWidth = IsHorizontalScrollSupported ? -PaddingSize : 0f;
            float paddingHeight = IsVerticalScrollSupported ? -PaddingSize : 0f;

            ContentField.sizeDelta = new Vector2 (paddingWidth, paddingHeight);

            _contentSize = new Vector2 (contentListScale.x + paddingWidth, contentListScale.y + paddingHeight);

            // The vertical bar's height is matched to the list height, and its pinch scaler is
            // rerun, only when the inspector flag asks for it.
            if (VerticalScrollbar!=null&&_updateScrollbarUi)
            {
                ARESPinchSliderScaler verticalBarPixelPinchScaler = _verticalScrollbar.gameObject.GetComponent<ARESPinchSliderScaler> ();
                RectTransform scrollbarRectTransform = _verticalScrollbar.gameObject.GetComponent<RectTransform> ();
                scrollbarRectTransform.sizeDelta = new Vector2 (scrollbarRectTransform.sizeDelta.x, _rectScale.y);
                verticalBarPixelPinchScaler.ScaleObject (ScrollableListOrientation.Vertical);
            }

            RefreshScale ();
        }

        /// <summary>
        /// The slot count is the content field's height divided by one item's height, rounded to
        /// nearest: 230 / 50 = 4.6 gives 5, doubled to 10 for two columns. Caches the prefab's
        /// IListItem and returns 0 when the prefab has none.
        /// </summary>
        private int SetTargetItemCount ()
        {
            if (_listItemInterfaceFromPrefab==null)
            {
                _listItemInterfaceFromPrefab = ListItemPrefab.GetComponent<IListItem> ();
            }

            if (_listItemInterfaceFromPrefab==null)
            {
                return 0;
            }

            int itemsCountFittingInList = Mathf.RoundToInt (ContentField.rect.height/_listItemInterfaceFromPrefab.Scale.y);
            if (!_isTwoColumnContentField)
            {
                return itemsCountFittingInList;
            }

            return itemsCountFittingInList * 2;
        }

        [SerializeField]
        private Scrollbar _verticalScrollbar;
        [SerializeField]
        private Scrollbar _horizontalScrollbar;

        [SerializeField]
        [UnityEngine.Space (10)]
        private bool _showScrollButtons;

        [SerializeField]
        CalriNiaAction _scrollUpElementButton;
        [SerializeField]
        CalriNiaAction _scrollUpPageButton;
        [SerializeField]
        CalriNiaAction _scrollDownElementButton;
        [SerializeField]
        CalriNiaAction _scrollDownPageButton;

        [SerializeField]
        [Header ("List items")]
        [TypeConstraint (typeof (IListItem))]
        private MonoBehaviour _listItemPrefab;

        [SerializeField]
        private RectTransform _contentList;
        [SerializeField]
        private RectTransform _contentField;
        /// <summary>
        /// Parent of the second column; in two-column mode odd slots are placed here and even slots
        /// under _contentField.
        /// </summary>
        [SerializeField]
        private RectTransform _contentField2;

        [SerializeField]
        private bool _isTwoColumnContentField;

        /// <summary>
        /// Ensures at least TargetItemCount slots exist, after first dropping destroyed ones.
        /// Returns false only when the prefab lacks IListItem, otherwise true when any slot exists.
        /// Extra slots are kept when the target shrinks.
        /// </summary>
        private bool GenerateEmptyListItems ()
        {
            if (_listItemInterfaceFromPrefab==null)
            {

                _listItemInterfaceFromPrefab = ListItemPrefab.GetComponent<IListItem> ();
                if (_listItemInterfaceFromPrefab==null)
                {
                    Debug.LogError ("No IListItem interface attached at prefab");
                    return false;
                }
            }

            if (_instancedListItems==null)
            {
                _instancedListItems = new List<IListItem> ();
            }

            int removedCount = _instancedListItems.RemoveAll (item => item==null||item.IsDestroyed);
            if (removedCount>0)
            {
                Debug.LogWarning ($"You try to access destroyed IListItem components, remove this, if this is not intended, {removedCount} items removed!");
            }

            // When slots are about to be added, the inverted state forces the next
            // ScaleScrollabeList to run. The rescale frame count also restarts, and item updates
            // are deferred to the next Update.
            if (_instancedListItems.Count<TargetItemCount)
            {
                _oldState = !_newState;
                _delayedRescale = 0;
                _delayedUpdate = true;
            }

            while (_instancedListItems.Count<TargetItemCount)
            {
                MonoBehaviour newListItem;
                if (_isTwoColumnContentField)
                {
                    // Alternates the columns: slot 0 goes left, 1 right, 2 left, and so on.
                    if (_instancedListItems.Count%2==0)
                    {
                        newListItem = Instantiate (ListItemPrefab, ContentField);
                    }
                    else
                    {
                        newListItem = Instantiate (ListItemPrefab, _contentField2);
                    }
                }
                else
                {
                    newListItem = Instantiate (ListItemPrefab, ContentField);
                }

                IListItem listItemInterface = newListItem.GetComponent<IListItem> ();

                _instancedListItems.Add (listItemInterface);

                var horizontalItems = newListItem.GetComponentsInChildren<IScrollableListHorizontalItem> ();

                foreach (var horizontalItem in horizontalItems)
                {
                    _horizontalScrollItems.Add (horizontalItem);
                }
                // New slots start empty and hidden until UpdateListOnScrollUpdate gives them a
                // value.
                listItemInterface.IsEmpty = true;

                listItemInterface.ShowItem (false);

                ListItemInstantiatedEvent?.Invoke (this, new ListItemInstantiatedEventArgs (newListItem.gameObject));
            }

            return _instancedListItems.Count>0;
        }

        /// <summary>
        /// Counts Update calls after a reset. When the count reaches _delayedRescaleFrames, it
        /// reruns the vertical layout and refreshes item scales, then does nothing until the
        /// counter is reset.
        /// </summary>
        private void DelayedRescale ()
        {
            if (_delayedRescale>=_delayedRescaleFrames)
            {
                return;
            }

            _delayedRescale++;

            if (_delayedRescale==_delayedRescaleFrames)
            {
                _verticalLayoutGroup.SetLayoutVertical ();
                RefreshScale ();
            }
        }

        /// <summary>
        /// Runs once after slots are created, giving filled slots the UpdateItem call that
        /// UpdateListOnScrollUpdate skipped.
        /// </summary>
        private void DelayedUpdate ()
        {
            if (!_delayedUpdate)
            {
                return;
            }

            _delayedUpdate = false;

            foreach (IListItem listItemComponent in _instancedListItems)
            {
                if (listItemComponent.IsEmpty)
                {
                    continue;
                }

                listItemComponent.UpdateItem ();
            }
        }

        /// <summary>
        /// Only slots that hold a value are rescaled; empty ones are skipped.
        /// </summary>
        public void RefreshScale ()
        {
            foreach (IListItem listItemComponent in _instancedListItems)
            {
                if (listItemComponent.IsEmpty)
                {
                    continue;
                }

                listItemComponent.RefreshScale ();
            }
        }

        public void ManuallyUpdateItems ()
        {
            foreach (IListItem listItemComponent in _instancedListItems)
            {
                if (listItemComponent.IsEmpty)
                {
                    continue;
                }

                listItemComponent.UpdateItem ();
            }
        }

        /// <summary>
        /// Copies the references into _allElements, so the stored list no longer depends on the
        /// caller's list object.
        /// </summary>
        private void GetAllListElements (IList lookupList)
        {
            _allElements.Clear ();
            foreach (var item in lookupList)
            {
                _allElements.Add (item);
            }
        }

        /// <summary>
        /// Entry point for new data. originalCount drives the vertical scrollbar and index
        /// clamping, while the window is cut from allElements. Stops before filling when no slots
        /// could be made; otherwise it shows the window from currentId and syncs the scrollbar.
        /// </summary>
        public void UpdateListItems (List<object> allElements, int currentId = 0, int originalCount = 0)
        {
            OriginalItemCount = originalCount;
            GetAllListElements (allElements);

            var success = GenerateEmptyListItems ();
            if (!success)
            {
                return;
            }

            OnScrollUpdate (allElements, currentId);

            SetVerticalScrollbarValue ();
        }

        /// <summary>
        /// Note! This method use the lookupList variable and not the _allElements!
        /// </summary>
        private void UpdateListOnScrollUpdate (List<object> lookupList)
        {
            // Slots past the end of lookupList are hidden and emptied, so a short last window
            // leaves blank slots at the end.
            for (int i = 0; i<_instancedListItems.Count; i++)
            {
                if (i>=lookupList.Count)
                {
                    _instancedListItems[i].ShowItem (false);
                    _instancedListItems[i].IsEmpty = true;
                    continue;
                }

                IListItem current = _instancedListItems[i];
                if (current==null)
                {
                    _instancedListItems[i].ShowItem (false);
                    _instancedListItems[i].IsEmpty = true;
                    return;
                }

                // Each filled slot gets the shared action container and its element; UpdateItem is
                // held back while _delayedUpdate is set.
                current.IsEmpty = false;
                current.ListItemActionContainer = ListItemActionContainer;

                current.Value = lookupList[i];

                if (!_delayedUpdate)
                {
                    IntializeRemoveFromMergeButton?.Invoke (new ListItemInstantiatedEventArgs (current.gameObject));
                    current.UpdateItem ();
                }

                current.ShowItem (true);

                current.RefreshScale ();

                // Any filled slot restarts the delayed rescale, so the layout settles after the
                // new values are in.
                _delayedRescale = 0;
            }

            // New data resets horizontal scrolling to the start, for both the items and the bar.
            if (lookupList.Count>0)
            {
                ScrollValueHorizontal (0);
                SetHorizontalScrollValue (0);
            }
        }        

        /// <summary>
        /// ID dependend refresh
        /// </summary>
        public void ScrollListItems (int scrollIndex)
        {
            // Moves the window over the stored snapshot and syncs the bar; scrollIndex has the
            // same limits as in OnScrollUpdate.
            OnScrollUpdate (_allElements, scrollIndex);
            SetVerticalScrollbarValue ();
        }

        /// <summary>
        /// Cuts the window that starts at scrollIndex. With 5 slots and 12 elements, index 9 gives
        /// 9 + 5 &gt;= 12, so 3 elements are taken from index 9. scrollIndex must lie between 0 and
        /// the element count, or GetRange throws.
        /// </summary>
        private void OnScrollUpdate (List<object> allElements, int scrollIndex)
        {
            int neededSize = TargetItemCount;
            int totalSize = allElements.Count;
            int newSize = scrollIndex+neededSize>=totalSize ? totalSize-scrollIndex : neededSize;

            List<object> newListRange = allElements.GetRange (scrollIndex, newSize);
            CurrentID = scrollIndex;
            UpdateListOnScrollUpdate (newListRange);
        }

        /// <summary>
        /// Maps CurrentID to a 0..1 bar value: CurrentID 3 with 20 elements and 5 slots gives 3 /
        /// 15 = 0.2. Returns early when that range is zero, so there is no division by zero.
        /// </summary>
        private void SetVerticalScrollbarValue ()
        {
            if (OriginalItemCount-TargetItemCount==0)
            {
                return;
            }

            float scrollApproximationValue = (float)CurrentID/(OriginalItemCount-TargetItemCount);
            VerticalScrollbar.SetScrollValue (scrollApproximationValue, false);
        }

        private void SetHorizontalScrollValue (float value = 0f)
        {
            HorizontalScrollbar.SetScrollValue (value, false);
        }

        /// <summary>
        /// Makes each non-empty slot visible when value is true; empty slots stay as they are.
        /// </summary>
        public void ShowListItems (bool value)
        {
            foreach (IListItem listItemComponent in _instancedListItems)
            {
                if (value && !listItemComponent.IsEmpty)
                {
                    listItemComponent.ShowItem (value);
                }
            }
        }

        /// <summary>
        /// Resets CurrentID when no slots exist, then rebuilds the layout, subscribes to both
        /// scrollbars, shows filled slots and binds the buttons. OnDisable removes the same
        /// subscriptions.
        /// </summary>
        private void OnEnable ()
        {
            if (_instancedListItems==null||_instancedListItems.Count==0)
            {
                CurrentID = -1;
            }

            SetScrollableList ();
            RegisterScrollEvents ();
            this.ShowListItems (true);
            AssignScrollButtonsAction ();
        }

        private void AssignScrollButtonsAction ()
        {
            _scrollUpElementButton.SetAction (ScrollUpElement);
            _scrollUpPageButton.SetAction (ScrollUpPage);
            _scrollDownElementButton.SetAction (ScrollDownElement);
            _scrollDownPageButton.SetAction (ScrollDownPage);
        }

        private void ScrollUpElement ()
        {
            // Moves back one element, stopping at 0.
            int newScrollIndex = CurrentID-1<0? 0 : CurrentID-1;
            OnScrollUpdate (_allElements, newScrollIndex);
            SetVerticalScrollbarValue ();
        }

        private void ScrollUpPage ()
        {
            // Moves back one full page of TargetItemCount, stopping at 0: CurrentID 3 with 5 slots
            // goes to 0.
            int newScrollIndex = CurrentID-TargetItemCount<0? 0 : CurrentID-TargetItemCount;
            OnScrollUpdate (_allElements, newScrollIndex);
            SetVerticalScrollbarValue ();
        }

        private void ScrollDownElement ()
        {
            // Moves forward one element, capped at LastScrollId and kept at least 0: with
            // LastScrollId 15, CurrentID 15 stays at 15.
            int newScrollIndex = CurrentID+1>LastScrollId? Mathf.Max (LastScrollId, 0) : CurrentID+1;
            OnScrollUpdate (_allElements, newScrollIndex);
            SetVerticalScrollbarValue ();
        }

        private void ScrollDownPage ()
        {
            // Moves forward one page with the same cap: CurrentID 12 with 5 slots and LastScrollId
            // 15 goes to 15.
            int newScrollIndex = CurrentID+TargetItemCount>LastScrollId? Mathf.Max (LastScrollId, 0) : CurrentID+TargetItemCount;
            OnScrollUpdate (_allElements, newScrollIndex);
            SetVerticalScrollbarValue ();
        }

        private void RegisterScrollEvents ()
        {
            HorizontalScrollbar.OnScrollValueChanged += OnHorizontalScrollValueChanged;
            VerticalScrollbar.OnScrollValueChanged += OnAbsoluteScrollValueChanged;
        }

        private void OnHorizontalScrollValueChanged (object sender, ScrollConcreteValueEventArgs e)
        {
            ScrollHorizontalByValue (e.ScrollValue);
        }

        /// <summary>
        /// Scroll by absolute list item index
        /// </summary>
        private void OnAbsoluteScrollValueChanged (object sender, ScrollConcreteValueEventArgs e)
        {
            ScrollToPositionByAbsoluteValue (e.ScrollValue);
        }

        private void UnregisterScrollEvents ()
        {
            HorizontalScrollbar.OnScrollValueChanged -= OnHorizontalScrollValueChanged;
            VerticalScrollbar.OnScrollValueChanged -= OnAbsoluteScrollValueChanged;
        }

        private void OnDisable ()
        {
            this.ShowListItems (false);
            this.UnregisterScrollEvents ();
        }

        private void ScrollHorizontalByValue (float value)
        {
            // Only stores the scaled value; Update treats any value of 0 or more as pending.
            _currentHorizontalId = value * 10;
        }

        private void ScrollToPositionByAbsoluteValue (float value)
        {
            // Converts the 0..1 bar value to a start index for Update to apply: 0.2 with 20
            // elements and 5 slots gives 3.
            _currentVerticalId = Mathf.RoundToInt (value * (OriginalItemCount-TargetItemCount));
        }

        /// <summary>
        /// Each frame reruns scrollbar setup and sizing, which skips scaling when nothing changed.
        /// It then advances the delayed rescale and update, and finally applies any pending scroll
        /// targets and clears them.
        /// </summary>
        private void Update ()
        {
            SetScrollableList ();
            DelayedRescale ();
            DelayedUpdate ();

            if (_currentVerticalId<0&&_currentHorizontalId<0)
            {
                return;
            }

            if (_currentVerticalId>=0)
            {
                ScrollVerticalValueAbsolute (_currentVerticalId);
                _currentVerticalId = -1;
            }

            if (_currentHorizontalId>=0)
            {
                ScrollValueHorizontal (_currentHorizontalId);
                _currentHorizontalId = -1f;
            }
        }

        /// <summary>
        /// Passes the viewport size and the offset id × MaxHorizontalScrollValue to each horizontal
        /// item.
        /// </summary>
        private void ScrollValueHorizontal (float id = 0)
        {
            foreach (var horizontalItem in _horizontalScrollItems)
            {
                horizontalItem.SetHorizontalScrollValue (_contentSize, id*MaxHorizontalScrollValue);
            }
        }

        /// <summary>
        /// Sets the top padding to 0 and reapplies the vertical layout at once.
        /// </summary>
        public void SetVerticalPaddingManually ()
        {
            RectOffset rectOffset = _verticalLayoutGroup.padding;
            rectOffset.top = 0;
            _verticalLayoutGroup.padding = rectOffset;
            _verticalLayoutGroup.SetLayoutVertical ();
        }

        /// <summary>
        /// Jumps the window to targetID and raises VerticalScrolled with the new start and the
        /// number of start positions left below it. Does nothing when there is no data or the index
        /// is already current.
        /// </summary>
        public void ScrollVerticalValueAbsolute (int targetID)
        {
            if (OriginalItemCount<=0||CurrentID==targetID)
            {
                return;
            }

            if (_isTwoColumnContentField)
            {
                // Two-column mode halves the index, rounding up: 7 gives 4, and 6 gives 3.
                CurrentID = targetID%2!=0 ? targetID/2+1 : targetID/2;
            }
            else
            {
                CurrentID = targetID;
            }

            // Clamped to 0..LastScrollId, or to 0 when there are fewer elements than slots.
            CurrentID = Mathf.Clamp (CurrentID, 0, Mathf.Max (OriginalItemCount-_targetItemCount, 0));

            if (CurrentID==0)
            {
                SetVerticalPaddingManually ();
            }
            else if (CurrentID>=OriginalItemCount-TargetItemCount+1)
            {
                float scale = Mathf.RoundToInt (_listItemInterfaceFromPrefab.Scale.y);

                SetVerticalPaddingManually ();
            }

            // Example: 20 elements, 5 slots and CurrentID 3 give 12 remaining.
            int currentRemaining = OriginalItemCount-_targetItemCount-CurrentID;
            VerticalScrollUpdateIDEventArgs eventData = new VerticalScrollUpdateIDEventArgs (CurrentID, currentRemaining);
            OnScrollUpdate (_allElements, CurrentID);
            VerticalScrolled?.Invoke (this, eventData);
        }

        /// <summary>
        /// Inverting _newState guarantees a state mismatch, so the setup that follows cannot skip
        /// scaling.
        /// </summary>
        private void EditorScrollSetup ()
        {
            _oldState = !_newState;
            SetScrollableList ();
        }

        /// <summary>
        /// Order matters: scrollbar setup fills _newState, which ScaleScrollabeList compares before
        /// laying out. _previousScale is stored last so the next call can detect a change.
        /// </summary>
        private void SetScrollableList ()
        {
            SetupScrollSupport ();
            ScaleScrollabeList ();
            SetupContentLayoutGroup ();

            _previousScale = RectScale;
        }

        /// <summary>
        /// Adds a VerticalLayoutGroup if the content field lacks one. The child sizing flags are
        /// set only when no group was cached yet, so later changes to them are kept.
        /// </summary>
        private void SetupContentLayoutGroup ()
        {
            var shouldSetup = !_verticalLayoutGroup;

            _verticalLayoutGroup = ContentField.GetComponent<VerticalLayoutGroup> ();
            if (!_verticalLayoutGroup)
            {
                _verticalLayoutGroup = ContentField.gameObject.AddComponent<VerticalLayoutGroup> ();
            }

            if (shouldSetup)
            {
                _verticalLayoutGroup.childControlHeight = false;
                _verticalLayoutGroup.childControlWidth = true;
                _verticalLayoutGroup.childForceExpandHeight = false;
                _verticalLayoutGroup.childForceExpandWidth = true;
            }
        }

        /// <summary>
        /// Snapshot of which scrollbars are active; equality compares all three flags.
        /// </summary>
        internal struct ScrollbarState
        {
            internal bool HorizontalbarActive;
            internal bool RelativeVerticalbarActive;
            internal bool AbsoluteVerticalbarActive;

            public override bool Equals (object obj)
            {
                if (obj is ScrollbarState objState)
                {
                    if (HorizontalbarActive==objState.HorizontalbarActive&&RelativeVerticalbarActive==objState.RelativeVerticalbarActive&&
                        AbsoluteVerticalbarActive==objState.AbsoluteVerticalbarActive)
                    {
                        return true;
                    }
                }
                return false;
            }

            public override int GetHashCode ()
            {
                int hashCode = -609374049;
                hashCode = hashCode*-1521134295+HorizontalbarActive.GetHashCode ();
                hashCode = hashCode*-1521134295+RelativeVerticalbarActive.GetHashCode ();
                hashCode = hashCode*-1521134295+AbsoluteVerticalbarActive.GetHashCode ();
                return hashCode;
            }

            public static bool operator == (ScrollbarState left, ScrollbarState right)
            {
                return left.HorizontalbarActive==right.HorizontalbarActive&&left.RelativeVerticalbarActive==right.RelativeVerticalbarActive&&
                    left.AbsoluteVerticalbarActive==right.AbsoluteVerticalbarActive;
            }

            public static bool operator != (ScrollbarState left, ScrollbarState right)
            {
                return left.HorizontalbarActive!=right.HorizontalbarActive||left.RelativeVerticalbarActive!=right.RelativeVerticalbarActive||
                    left.AbsoluteVerticalbarActive!=right.AbsoluteVerticalbarActive;
            }

            /// <summary>
            /// Flips every flag, so the result never equals the input; this is used to force a
            /// rescale.
            /// </summary>
            public static ScrollbarState operator ! (ScrollbarState state)
            {
                return new ScrollbarState ()
                {
                    AbsoluteVerticalbarActive = !state.AbsoluteVerticalbarActive,
                    HorizontalbarActive = !state.HorizontalbarActive,
                    RelativeVerticalbarActive = !state.RelativeVerticalbarActive,

                };
            }
        }
    }
}
