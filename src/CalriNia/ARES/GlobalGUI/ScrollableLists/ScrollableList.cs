/*
 * Keeps a fixed pool of list items made from a prefab, sized to the number of rows that fit in the
 * content field, and shows a window onto a longer data list through CurrentId. It does not create
 * one object per data entry. Each Update re-runs setup (scrollbar visibility, scaling, layout
 * group), a two-frame delayed rescale and a one-shot deferred item update. It then applies any
 * pending scroll targets stored by the scrollbar callbacks. Vertical scrolling either jumps to an
 * absolute ID or shifts the VerticalLayoutGroup's top padding, wrapping it within one row height
 * and stepping CurrentId each time a row boundary is crossed. Callers pass the entries to display
 * to UpdateListItems and learn about ID changes through VerticalScrolled.
 */
namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    using UnityEngine;
    using UnityEngine.UI;

    using System;
    using System.Collections.Generic;

    using CalriNia.VeldeLin.Utilities;
    using TypeUtils = CalriNia.VeldeLin.Utilities.TypeUtils;

    public class ScrollableList : MonoBehaviour
    {
        /// <summary>
        /// Number of Update frames DelayedRescale waits, after _delayedRescale is reset to 0,
        /// before forcing a layout pass and rescale.
        /// </summary>
        private readonly int _delayedRescaleFrames = 2;
        
        #region PRIVATE_SERIALIZED_FIELDS
        /// <summary>
        /// Total size including scrollbars; ScaleScrollabeList subtracts the thickness of each
        /// active bar from it.
        /// </summary>
        [SerializeField]
        [Header("Rect attributes")]
        private Vector2 _rectScale = new Vector2(100f, 100f);
        [Tooltip("Adds padding (spacing) in bottom and left side of scrollview. Avoid using it if possible.")]
        [SerializeField]
        private float _paddingSize = 5f;

        [SerializeField] private RectTransform _contentList;
        [SerializeField] private RectTransform _contentField;
        /// <summary>
        /// Second column parent; in two-column mode items with odd pool index go here.
        /// </summary>
        [SerializeField] private RectTransform _contentField2;
        [SerializeField] private bool _isTwoColumnContentField = false;

        [Header("Scrolling attributes")]
        [SerializeField]
        private ScrollbarSupport _supportedScrollbars = ScrollbarSupport.Both;
        [SerializeField]
        [Tooltip("Scrollbar width inside scrollview rect. It will also reduce width of scrollview elements to compensate for scrollbar width.")]
        private float _scrollbarThickness = 10f;

        [Header("Vertical scrolling")]
        [SerializeField]
        private float _verticalScrollSpeed = 10f;
        [SerializeField]
        private Scrollbar _absoluteScrollbarVertical;
        [SerializeField]
        [UnityEngine.Space(10)]
        private bool _absoluteScrollbarSupport = true;
        [SerializeField]
        private Scrollbar _relativeScrollbarVertical;
        [SerializeField]
        private bool _relativeScrollbarSupport = true;

        [Header("Horizontal scrolling")]
        [SerializeField]
        private float _horizontalScrollSpeed = 10f;
        [SerializeField]
        [UnityEngine.Space(10)]
        private Scrollbar _scrollbarHorizontal;
        [SerializeField]
        private bool _showScrollSupportWithLessElements = true;

        [Header("List items")]
        [TypeUtils.TypeConstraint(typeof(IListItem))]
        [SerializeField]
        private MonoBehaviour _listItemPrefab;

        [Header("Masking")]
        [SerializeField]
        [TypeUtils.TypeConstraint(typeof(IScrollableListMask))]
        private MonoBehaviour _maskingObject;

        #endregion
        /// <summary>
        /// Starts at infinity so the first comparison in ScaleScrollabeList never matches and the
        /// first pass always scales.
        /// </summary>
        private Vector2 _previousScale = Vector2.positiveInfinity;
        private List<IListItem> _instancedListItems = new List<IListItem>();
        /// <summary>
        /// Cached from the prefab; its Scale.y is the row height used for item counts and padding
        /// steps.
        /// </summary>
        private IListItem _listItemInterfaceFromPrefab;
        private IScrollableListMask _mask;
        /// <summary>
        /// A value of -1 means no pending absolute jump; Update consumes the ID once and resets it.
        /// </summary>
        private int _targetVerticalID = -1;
        /// <summary>
        /// Not cleared after use, so a nonzero value scrolls the list again on every frame until it
        /// is set back to 0.
        /// </summary>
        private float _targetVerticalScrollValue = 0;
        private VerticalLayoutGroup _verticalLayoutGroup;

        public event EventHandler<VerticalScrollUpdateIDEventArgs> VerticalScrolled;
        public event EventHandler<HorizontalScrollUpdateIDEventArgs> HorizontalScrolled;

        public event EventHandler<ListItemInstantiatedEventArgs> ListItemInstantiatedEvent;

        private readonly List<IScrollableListHorizontalItem> _horizontalScrollItems = new List<IScrollableListHorizontalItem>();
        /// <summary>
        /// Compared with _newState so that a change in scrollbar visibility forces a rescale even
        /// when RectScale is unchanged.
        /// </summary>
        private ScrollbarState _oldState;
        private ScrollbarState _newState;
        /// <summary>
        /// Written by the horizontal scrollbar callback; Update copies it into HorizontalPosition
        /// and raises HorizontalScrolled when they differ.
        /// </summary>
        private float _currentHorizontalRelativePosition = 0;

        #region PUBLIC_PROPERTIES

        /// <summary>
        /// Total number of data entries, as given to UpdateListItems; the scroll range is this
        /// minus TargetItemCount.
        /// </summary>
        private int _originalItemCount;


        //used for delayed scale calculation
        //loosely syncronized with layoutGroup spacing.
        //It is required for proper ContentField size setup
        private int _delayedRescale = 0;
        /// <summary>
        /// Set when new items are instantiated; the next Update calls UpdateItem on each filled
        /// item once and clears it.
        /// </summary>
        private bool _delayedUpdate;

        public Vector2 RectScale
        {
            get { return _rectScale; }
            set { _rectScale = value; }
        }
        public bool IsTwoColumnContentField => _isTwoColumnContentField;
        public bool ShowScrollSupportWithLessElements
        {
            get { return _showScrollSupportWithLessElements; }
            set { _showScrollSupportWithLessElements = value; }
        }

        /// <summary>
        /// Content size after padding; for example, a 90x90 scale with padding 5 on both axes gives
        /// 85x85.
        /// </summary>
        private Vector2 _contentSize;

        public IScrollbar AbsoluteScrollbarVertical => _absoluteScrollbarVertical;

        public IScrollbar ScrollbarHorizontal => _scrollbarHorizontal;

        public float VerticalScrollSpeed => _verticalScrollSpeed;

        /// <summary>
        /// Scaled by 100, so an inspector value of 10 gives 1000.
        /// </summary>
        public float HorizontalScrollSpeed => _horizontalScrollSpeed * 100f;

        /// <summary>
        /// Index of the first shown row (in two-column mode, a row index rather than an item
        /// index); reset to -1 on enable while the pool is empty.
        /// </summary>
        public int CurrentId { get; private set; }

        /// <summary>
        /// Recomputed on every read from the current content height, so it changes whenever the
        /// content field is resized.
        /// </summary>
        public int TargetItemCount => SetTargetItemCount();
        public int VisibleItemCount
        {
            get
            {
                // The smaller of rows that fit and entries available; for example, 6 slots with 4
                // entries gives 4.
                if (TargetItemCount < _originalItemCount)
                {
                    return TargetItemCount;
                }
                return _originalItemCount;
            }
        }

        public CalriNiaScrollableListActionsContainer ListItemActionContainer { get; set; }
        /// <summary>
        /// Invoked with the item's GameObject for each filled item in UpdateListItems, but only
        /// when item updates are not deferred.
        /// </summary>
        public Action<ListItemInstantiatedEventArgs> InitializeRemoveFromMergeButton;

        /// <summary>
        /// Last horizontal value published through HorizontalScrolled.
        /// </summary>
        public float HorizontalPosition { get; private set; }

        #endregion

        #region PRIVATE_PROPERTIES
        private bool _isHorizontalSupported => _supportedScrollbars == ScrollbarSupport.Both || _supportedScrollbars == ScrollbarSupport.Horizontal;
        private bool _isVerticalSupported => _supportedScrollbars == ScrollbarSupport.Both || _supportedScrollbars == ScrollbarSupport.Vertical;
        private bool IsScrollbarSupported => _supportedScrollbars != ScrollbarSupport.None;
        private bool IsAbsoluteScrollbarVertical => _isVerticalSupported && _absoluteScrollbarSupport;
        private bool IsRelativeScrollbarVertical => _isVerticalSupported && _relativeScrollbarSupport;
        private bool IsHorizontalScrollingSupported => _isHorizontalSupported;
        #endregion

        #region BEHAVIOUR
        private void OnEnable()
        {
            // A -1 ID marks a list that has never been filled.
            if (_instancedListItems == null || _instancedListItems.Count == 0)
                CurrentId = -1;

            SetScrollableList();

            RegisterScrollEvents();
            ShowListItems(true);
        }

        private void OnDisable()
        {
            ShowListItems(false);
            UnregisterScrollEvents();
        }

        private void Update()
        {
            // Runs first so the layout group exists and sizes are current before the delayed
            // rescale uses them.
            SetScrollableList();

            DelayedRescale();
            
            DelayedUpdate();

            // Publishes a horizontal change only once per frame, and only when it differs beyond
            // float tolerance.
            if (!Mathf.Approximately(HorizontalPosition, _currentHorizontalRelativePosition))
            {
                HorizontalPosition = _currentHorizontalRelativePosition;
                OnHorizontalScroll();
            }

            // Nothing is pending, so nothing is done. A nonzero horizontal position also gets past
            // this check, which leads to ScrollVerticalValue with the current (possibly zero)
            // vertical value and one more layout pass.
            if (!(_targetVerticalID >= 0 || !Mathf.Approximately(_targetVerticalScrollValue, 0)
                                          || !Mathf.Approximately(_currentHorizontalRelativePosition, 0)))
            {
                return;
            }

            // An absolute jump takes priority over relative scrolling and is applied only once.
            if (_targetVerticalID >= 0)
            {
                ScrollVerticalValueAbsolute(_targetVerticalID);
                _targetVerticalID = -1;
            }
            else
            {
                ScrollVerticalValue(_targetVerticalScrollValue);
            }
        }
        #endregion

        #region SCROLLABLE LIST INIT
        /// <summary>
        /// With no scrollbar support both bars are hidden. Otherwise each bar is shown when the
        /// mode covers its axis and the element check allows it. The result is written to
        /// _newState, so ScaleScrollabeList sees the change on the same pass.
        /// </summary>
        private void SetupScrollSupport()
        {
            if (!IsScrollbarSupported)
            {
                ScrollbarHorizontal?.SetActive(false);
                AbsoluteScrollbarVertical?.SetActive(false);
                return;
            }

            bool verticalElementsSupport = CheckIfTooFewElementsForVerticalBar();
            bool horizontalElementsSupport = CheckIfTooFewElementsForHorizontalBar();
            bool horizontalSupport = _supportedScrollbars == ScrollbarSupport.Both || _supportedScrollbars == ScrollbarSupport.Horizontal;
            bool verticalSupport = _supportedScrollbars == ScrollbarSupport.Both || _supportedScrollbars == ScrollbarSupport.Vertical;

            ScrollbarHorizontal?.SetActive(IsHorizontalScrollingSupported && horizontalElementsSupport && horizontalSupport);
            AbsoluteScrollbarVertical?.SetActive(IsAbsoluteScrollbarVertical && verticalElementsSupport && verticalSupport);

            _newState.IsHorizontalbarActive = ScrollbarHorizontal.IsActive;
            _newState.IsAbsoluteVerticalbarActive = AbsoluteScrollbarVertical.IsActive;
        }

        /// <summary>
        /// Returns true (bar allowed) when the flag allows bars with few entries, when there are
        /// more entries than rows, or when no items exist yet. For example, with the flag off, 4
        /// entries and 6 rows and a filled pool, it returns false.
        /// </summary>
        private bool CheckIfTooFewElementsForVerticalBar()
        {
            return _showScrollSupportWithLessElements
             || _originalItemCount > TargetItemCount
             || _instancedListItems == null
             || _instancedListItems.Count == 0;
        }

        /// <summary>
        /// In play mode this is decided from the instanced items; the bar is allowed when none
        /// exist yet or any has a horizontal child. In the editor it is decided from the prefab,
        /// and a missing prefab allows the bar.
        /// </summary>
        private bool CheckIfTooFewElementsForHorizontalBar()
        {
            bool ret = false;
            if (Application.isPlaying)
            {
                ret = _instancedListItems == null || _instancedListItems.Count == 0 || _horizontalScrollItems.Count > 0;
            }
            else
            {
                if (_listItemPrefab)
                {
                    ret = _listItemPrefab.GetComponentInChildren<IScrollableListHorizontalItem>() != null;

                    bool horizontalSupport = _supportedScrollbars == ScrollbarSupport.Both || _supportedScrollbars == ScrollbarSupport.Horizontal;

                    if (!ret && horizontalSupport)
                    {

                        Debug.LogWarning("Scroll list item don't support horizontal scrolling, but scrollbars are set with horizontal.", this);
                    }
                }
                else
                {
                    ret = true;
                }
            }
            return ret;
        }
        #endregion

        #region INITIAL_SCALING
        /// <summary>
        /// Skips the work when neither the size nor the bar state changed since the last pass. For
        /// example, RectScale 100x100, thickness 10 and both bars active give 90x90. In two-column
        /// mode the mask gets 180x90, and padding 5 on both axes leaves a content size of 85x85.
        /// </summary>
        private void ScaleScrollabeList()
        {
            if (_previousScale == RectScale && _oldState == _newState)
            {
                return;
            }

            // Negative inspector sizes are turned positive in place, so later comparisons use the
            // corrected value.
            _rectScale.x = Mathf.Abs(RectScale.x);
            _rectScale.y = Mathf.Abs(RectScale.y);

            // Recorded before scaling so the next pass compares against the state just applied.
            _oldState = _newState;

            Vector2 scale = RectScale;

            if (ScrollbarHorizontal != null)
            {
                scale.y -= ScrollbarHorizontal.IsActive ? _scrollbarThickness : 0;
            }

            if (AbsoluteScrollbarVertical != null)
            {
                scale.x -= AbsoluteScrollbarVertical.IsActive ? _scrollbarThickness : 0;
            }

            if (_isTwoColumnContentField)
            {
                var scaleOverride = new Vector3(scale.x * 2, scale.y, 1);

                ScaleMask(scaleOverride);
            }
            else
            {
                ScaleMask(scale);
            }

            _contentList.sizeDelta = scale;

            // Negative sizeDelta makes the content field smaller than its anchored area by the
            // padding on each supported axis.
            float width = _isHorizontalSupported ? -_paddingSize : 0;
            float height = _isVerticalSupported ? -_paddingSize : 0;
            _contentField.sizeDelta = new Vector2(width, height);

            _contentSize = new Vector2(scale.x + width, scale.y + height);
            RefreshScale();
        }

        /// <summary>
        /// Number of rows that fit is the content height divided by the row height, rounded, and
        /// doubled for two columns. For example, height 85 and row height 20 give round(4.25) = 4,
        /// or 8 in two-column mode. Returns 0 when the prefab has no IListItem.
        /// </summary>
        private int SetTargetItemCount()
        {
            if (_listItemInterfaceFromPrefab == null)
            {
                _listItemInterfaceFromPrefab = _listItemPrefab.GetComponent<IListItem>();
            }
            if (_listItemInterfaceFromPrefab == null)
            {
                return default(int);
            }

            if (_isTwoColumnContentField)
            {
                return Mathf.RoundToInt(_contentField.rect.height / _listItemInterfaceFromPrefab.Scale.y) * 2;
            }
            else
            {
                return Mathf.RoundToInt(_contentField.rect.height / _listItemInterfaceFromPrefab.Scale.y);
            }
        }
        #endregion

        #region FILL_WITH_ITEMS
        /// <summary>
        /// Grows the pool until it holds TargetItemCount items. Each new item starts empty and
        /// hidden, is registered with the mask, and has its horizontal children collected. It also
        /// forces a rescale and a deferred update. Returns false only when no items exist, or when
        /// the prefab lacks IListItem.
        /// </summary>
        private bool GenerateEmptyListItems()
        {
            if (_listItemInterfaceFromPrefab == null)
            {
                _listItemInterfaceFromPrefab = _listItemPrefab.GetComponent<IListItem>();
                if (_listItemInterfaceFromPrefab == null)
                {
                    Debug.LogError("No IListItem interface attached at prefab");
                    return false;
                }
            }

            if (_instancedListItems == null)
            {
                _instancedListItems = new List<IListItem>();
            }

            // Entries whose component was destroyed are dropped before counting, so they are
            // recreated by the loop below.
            var cultivatedCount = _instancedListItems.RemoveAll(item => item == null || item.IsDestroyed);
            if (cultivatedCount > 0)
            {
                Debug.LogWarning("You try to access destroyed IListItem components, remove this, if this is not intended, " + cultivatedCount + " items removed!");
            }

            while (_instancedListItems.Count < TargetItemCount)
            {
                // force content update
                _oldState = !_newState;
                _delayedRescale = 0;

                _delayedUpdate = true;

                MonoBehaviour instance;
                if (_isTwoColumnContentField)
                {
                    // Items alternate between columns: indices 0, 2 and 4 go to the first field,
                    // and 1, 3 and 5 go to the second.
                    if (_instancedListItems.Count % 2 == 0)
                    {
                        instance = Instantiate(_listItemPrefab, _contentField);
                    }
                    else
                    {
                        instance = Instantiate(_listItemPrefab, _contentField2);
                    }
                }
                else
                {
                    instance = Instantiate(_listItemPrefab, _contentField);
                }
                var instanceInterface = instance.GetComponent<IListItem>();
                _instancedListItems.Add(instanceInterface);

                foreach (var i in instance.GetComponentsInChildren<IScrollableListHorizontalItem>())
                {
                    _horizontalScrollItems.Add(i);
                }

                instanceInterface.IsEmpty = true;
                instanceInterface.ShowItem(false);

                SetMaskObject(instance.gameObject);

                var eventArgs = new ListItemInstantiatedEventArgs(instance.gameObject);
                OnListItemInstantiated(eventArgs);
            }

            return _instancedListItems.Count > 0;
        }

        /// <summary>
        /// Counts once per Update after a reset. A reset during frame N triggers the forced layout
        /// and RefreshScale on the second following Update, and then does nothing until reset
        /// again.
        /// </summary>
        private void DelayedRescale()
        {
            if (_delayedRescale < _delayedRescaleFrames)
            {
                _delayedRescale = _delayedRescale + 1;
                if (_delayedRescale == _delayedRescaleFrames)
                {
                    _verticalLayoutGroup.SetLayoutVertical();
                    RefreshScale();
                }
            }
        }

        /// <summary>
        /// One-shot: the flag is cleared before updating, so each batch of instantiations causes a
        /// single deferred UpdateItem pass.
        /// </summary>
        private void DelayedUpdate()
        {
            if (!_delayedUpdate)
                return;

            _delayedUpdate = false;
            foreach (IListItem item in _instancedListItems)
            {
                if (!item.IsEmpty)
                {
                    item.UpdateItem();
                }
            }
        }

        private void ScaleMask(Vector2 scale)
        {
            if (_mask == null)
            {
                return;
            }
            _mask.Rescale(scale);
        }

        private void SetMaskObject(GameObject obj)
        {
            if (_mask == null)
            {
                return;
            }
            _mask.Add(obj);
        }
        #endregion

        public void RefreshScale()
        {
            foreach (IListItem item in _instancedListItems)
            {
                if (!item.IsEmpty)
                {
                    item.RefreshScale();
                }
            }
        }

        public void ManuallyUpdateItems()
        {
            foreach (IListItem item in _instancedListItems)
            {
                if (!item.IsEmpty)
                {
                    item.UpdateItem();
                }
            }
        }

        /// <summary>
        /// lookupList holds the entries to display, in pool order. Pool items past its count are
        /// hidden and marked empty. The others receive the action container and the value, then are
        /// shown and rescaled. When this same call instantiated new items, _delayedUpdate is true,
        /// so UpdateItem is left to the next Update and the callback is not invoked here.
        /// </summary>
        public void UpdateListItems( System.Collections.IList lookupList, int currentId = 0, int originalCount = 0, bool updateScrollGui = false)
        {
            _originalItemCount = originalCount;

            bool hasItems = GenerateEmptyListItems();
            if (!hasItems)
            {
                return;
            }

            for (int i = 0; i < _instancedListItems.Count; i++)
            {
                IListItem currentItem = _instancedListItems[i];
                if (i >= lookupList.Count)
                {
                    currentItem.ShowItem(false);
                    currentItem.IsEmpty = true;
                    continue;
                }
                else
                {
                    currentItem.IsEmpty = false;
                }
                currentItem.ListItemActionContainer = ListItemActionContainer;
                currentItem.Value = lookupList[i];
                
                //Initial setups has to be done before any action, because of poor implementation of list items.
                if(_delayedUpdate == false)
                {
                    OnInitializedRemoveFromMergeButton(currentItem);
                    currentItem.UpdateItem();
                }
                currentItem.ShowItem(true);
                currentItem.RefreshScale();
                // force content update
                _delayedRescale = 0;
            }

            // An empty lookup list leaves CurrentId as it was.
            if (lookupList.Count > 0)
            {
                // scroll offset is a sync with currentId
                CurrentId = currentId;
            }

            if (updateScrollGui)
            {
                SetAbsoluteScrollbarValue();
            }
        }

        private void OnInitializedRemoveFromMergeButton(IListItem item)
        {
            var args = new ListItemInstantiatedEventArgs(item.gameObject);
            InitializeRemoveFromMergeButton?.Invoke(args);
        }

        /// <summary>
        /// Maps CurrentId onto 0..1 over the scroll range; for example, CurrentId 3, 10 entries and
        /// 4 rows give 3/6 = 0.5. Returns early when the range is zero to avoid dividing by zero.
        /// </summary>
        private void SetAbsoluteScrollbarValue()
        {
            if (_originalItemCount - TargetItemCount == 0)
            {
                return;
            }
            float percentage = (float)CurrentId / (float)(_originalItemCount - TargetItemCount);
            AbsoluteScrollbarVertical.SetScrollValue(percentage, false);
        }

        /// <summary>
        /// Only shows items when value is true, and then only non-empty ones; with false no item is
        /// changed.
        /// </summary>
        private void ShowListItems(bool value)
        {
            foreach (IListItem item in _instancedListItems)
            {
                if (value && !item.IsEmpty)
                {
                    item.ShowItem(true);
                }
            }
        }

        #region SCROLL METHODS
        /// <summary>
        /// Paired with UnregisterScrollEvents through OnEnable and OnDisable, so each enable adds
        /// exactly one subscription per bar.
        /// </summary>
        private void RegisterScrollEvents()
        {
            ScrollbarHorizontal.OnScrollValueChanged += OnHorizontalScrollValueChanged;
            AbsoluteScrollbarVertical.OnScrollValueChanged += OnAbsoluteScrollValueChanged;
        }

        private void OnHorizontalScrollValueChanged(object sender, ScrollConcreteValueEventArgs e)
        {
            ScrollHorizontalByValue(e.ScrollValue);
        }

        private void OnRelativeScrollValueChanged(object sender, ScrollConcreteValueEventArgs e)
        {
            ScrollThroughListByValue(e.ScrollValue);
        }

        private void OnAbsoluteScrollValueChanged(object sender, ScrollConcreteValueEventArgs e)
        {
            ScrollToPositionByAbsoluteValue(e.ScrollValue);
        }

        private void UnregisterScrollEvents()
        {
            ScrollbarHorizontal.OnScrollValueChanged -= OnHorizontalScrollValueChanged;
            AbsoluteScrollbarVertical.OnScrollValueChanged -= OnAbsoluteScrollValueChanged;
        }

        /// <summary>
        /// Only stored here; Update publishes it on the next frame.
        /// </summary>
        public void ScrollHorizontalByValue(float value)
        {
            _currentHorizontalRelativePosition = value;
        }

        public void ScrollThroughListByValue(float value)
        {
            _targetVerticalScrollValue = value;
        }

        /// <summary>
        /// Converts a 0..1 bar value to a start ID; for example, 0.5 with 10 entries and 4 rows
        /// gives round(3.0) = 3. It is applied on the next Update.
        /// </summary>
        public void ScrollToPositionByAbsoluteValue(float value)
        {
            _targetVerticalID = Mathf.RoundToInt(value * (_originalItemCount - TargetItemCount));
        }

        public void ScrollToHorizontalOrigin()
        {
        }

        #region Events
        private void OnHorizontalScroll()
        {
            HorizontalScrollUpdateIDEventArgs args = new HorizontalScrollUpdateIDEventArgs(_currentHorizontalRelativePosition);
            HorizontalScrolled?.Invoke(this, args);
        }

        private void OnVerticalScroll(VerticalScrollUpdateIDEventArgs args)
        {
            VerticalScrolled?.Invoke(this, args);
        }

        private void OnListItemInstantiated(ListItemInstantiatedEventArgs args)
        {
            ListItemInstantiatedEvent?.Invoke(this, args);
        }

        #endregion

        /// <summary>
        /// Clears the partial-row offset left by relative scrolling so rows align with the top
        /// again.
        /// </summary>
        public void SetVerticalPaddingManually()
        {
            RectOffset paddingChanged = _verticalLayoutGroup.padding;
            paddingChanged.top = 0;
            _verticalLayoutGroup.padding = paddingChanged;
            _verticalLayoutGroup.SetLayoutVertical();
        }

        /// <summary>
        /// In two-column mode an item ID is turned into its row, rounding up: 5 becomes 3 and 4
        /// becomes 2. The result is clamped to the scroll range, and the padding offset is cleared
        /// at either end. For example, 10 entries, 4 rows and target 2 raise VerticalScrolled with
        /// ID 2 and inverted position 4.
        /// </summary>
        public void ScrollVerticalValueAbsolute(int targetId)
        {
            // The early return compares the raw target, before any two-column conversion, with
            // CurrentId.
            if (_originalItemCount <= 0 || CurrentId == targetId)
            {
                return;
            }

            if (_isTwoColumnContentField)
            {
                if (targetId % 2 != 0)
                {
                    CurrentId = targetId / 2;
                    ++CurrentId;
                }
                else
                {
                    CurrentId = targetId / 2;
                }
            }
            else
            {
                CurrentId = targetId;
            }

            CurrentId = Mathf.Clamp(CurrentId, 0, Mathf.Max(_originalItemCount - TargetItemCount, 0));

            if (CurrentId == 0)
            {
                // When upper boundary is reached, initial padding is needed to be set, otherwise layout group  padding changes,
                // and displayed items will shift up and the first will hide under the top edge
                SetVerticalPaddingManually();
            }
            else if (CurrentId >= _originalItemCount - TargetItemCount)
            {
                // When bottom boundary is reached, final padding is needed to be set, otherwise layout group  padding changes,
                // and displayed items will shift up and the last will hide under the bottom edge
                SetVerticalPaddingManually();
            }

            int invertedSliderPosition = _originalItemCount - TargetItemCount - CurrentId;
            var args = new VerticalScrollUpdateIDEventArgs(CurrentId, invertedSliderPosition);
            OnVerticalScroll(args);
        }

        /// <summary>
        /// Turns the scroll value into pixels; for example, 0.5 with speed 10 gives 5. It does
        /// nothing without items or a layout group.
        /// </summary>
        private void ScrollVerticalValue(float value)
        {
            if (_instancedListItems == null || _instancedListItems.Count == 0)
            {
                return;
            }
            int valueToScroll = Mathf.RoundToInt(value * VerticalScrollSpeed);
            if (_verticalLayoutGroup)
            {
                ScrollVerticalByValue(valueToScroll);
            }
        }

        /// <summary>
        /// Adds addValue to the top padding and wraps the result into [-size, 0], counting row
        /// crossings. For example, offset -5, add 10 and size 20 give 5, which wraps to -15 with
        /// loopOffset -1, so CurrentId goes down by one. Offset -15 and add -10 give -25, which
        /// wraps to -5 with loopOffset +1.
        /// </summary>
        private int ScrollUpdateCheck(int offset, int addValue, int size)
        {
            int test = offset + addValue;
            int loopOffset = 0;
            while (test > 0)
            {
                test -= size;
                loopOffset--;
            }
            while (test < -size)
            {
                test += size;
                loopOffset++;
            }
            // Counts rows from the bottom. With 10 entries and 4 rows the maximum is 7, so
            // CurrentId 2 plus loopOffset 1 gives 7 - 3 = 4. Unlike the absolute path, CurrentId
            // here may reach entries minus rows plus one.
            int invertedRelativePosition = _originalItemCount - TargetItemCount + 1 - Mathf.Clamp(CurrentId + loopOffset, 0, _originalItemCount - TargetItemCount + 1);
            invertedRelativePosition = Mathf.Clamp(invertedRelativePosition, 0, _originalItemCount - TargetItemCount + 1);

            if (loopOffset != 0)
            {
                CurrentId += loopOffset;
                CurrentId = Mathf.Clamp(CurrentId, 0, _originalItemCount - TargetItemCount + 1);
                var args = new VerticalScrollUpdateIDEventArgs(CurrentId, invertedRelativePosition);
                OnVerticalScroll(args);
            }

            // At either end of the range, a move that would cross another row pins the padding to
            // 0 instead of wrapping.
            if (invertedRelativePosition == 0 && addValue < 0 && offset + addValue < -size)
            {
                return 0;
            }
            if (invertedRelativePosition == _originalItemCount - TargetItemCount + 1 && addValue > 0 && offset + addValue > 0)
            {
                return 0;
            }

            return test;
        }

        /// <summary>
        /// At the top (CurrentId &lt;= 0), a positive step is allowed only while the padding stays
        /// at or below 0. For example, offset -8 with step 5 is allowed, while offset -3 with step
        /// 5 is blocked. Negative steps are blocked once CurrentId is past entries minus rows.
        /// </summary>
        private int CalculatedScrollValue(int value, int currentOffset)
        {
            if (value > 0 && CurrentId <= 0)
            {
                if (currentOffset + value <= 0)
                {
                    return value;
                }
                return 0;
            }
            if (value < 0 && CurrentId > _originalItemCount - TargetItemCount)
            {
                return 0;
            }
            return value;
        }

        private void ScrollVerticalByValue(int value = 0)
        {
            RectOffset paddingChanged = _verticalLayoutGroup.padding;

            int calculatedValue = CalculatedScrollValue(value, paddingChanged.top);

            // Row height is rounded to whole pixels because padding is an integer.
            int paddingY = Mathf.RoundToInt(_listItemInterfaceFromPrefab.Scale.y);

            // looping vertical layout top offset between [-paddingY;0]
            paddingChanged.top = ScrollUpdateCheck(paddingChanged.top, calculatedValue, paddingY);
            _verticalLayoutGroup.padding = paddingChanged;

            if (_instancedListItems.Count > 0)
            {
                // The first item is marked disabled when the padding is more than one row above,
                // and the last when it is more than one row below.
                bool isNotCentered = _verticalLayoutGroup.padding.top < -paddingY;
                bool isReversedNotCentered = _verticalLayoutGroup.padding.top > paddingY;

                _instancedListItems[0].IsEnabled = !isNotCentered;
                _instancedListItems[_instancedListItems.Count - 1].IsEnabled = !isReversedNotCentered;
            }

            _verticalLayoutGroup.SetLayoutVertical();
        }
        #endregion
        
        #region EDITOR_METHODS and GETTERS
        
        private void EditorScrollSetup()
        {
            _oldState = !_newState;

            SetScrollableList();
        }

        /// <summary>
        /// Order matters: scroll support updates _newState before scaling compares it, and the
        /// scale is remembered only after the whole setup has run.
        /// </summary>
        private void SetScrollableList()
        {

            SetupScrollSupport();
            ScaleScrollabeList();
            SetupContentLayoutGroup();
            _previousScale = RectScale;
        }

        /// <summary>
        /// Uses the content field's VerticalLayoutGroup, adding one if it is missing. The child
        /// control flags are set only on the first call, while the cached field is still null, so
        /// later changes to the group are kept.
        /// </summary>
        private void SetupContentLayoutGroup()
        {
            bool isNullGroup = !_verticalLayoutGroup;
            _verticalLayoutGroup = _contentField.GetComponent<VerticalLayoutGroup>();
            if (!_verticalLayoutGroup)
            {
                _verticalLayoutGroup = _contentField.gameObject.AddComponent<VerticalLayoutGroup>();
            }

            // Turn on automatic layout control
            if (isNullGroup)
            {
                _verticalLayoutGroup.childControlHeight = false;
                _verticalLayoutGroup.childControlWidth = true;
                _verticalLayoutGroup.childForceExpandHeight = false;
                _verticalLayoutGroup.childForceExpandWidth = true;
            }
        }
        #endregion
        
    }
}
