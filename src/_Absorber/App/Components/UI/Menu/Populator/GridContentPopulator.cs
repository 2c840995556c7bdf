/*
 * Shows the children of one selected group through a sliding window of gridViewSize objects,
 * starting at index _gridAnchorPos. Scroller up and down events shift that anchor by scrollAmount.
 * Toggling a group rebuilds _buttonGrid from that group's children plus filler objects. Every
 * change ends in Refresh, whose RefreshView override waits a frame and runs the base refresh. It
 * then activates only the windowed objects and updates the scroller buttons, the scroll bar and
 * both grid layouts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.App.Components.UI.Receiver.Abstract;
using _Absorber.App.Interactable;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Infrastructure.Utility;
using _Absorber.Infrastructure.Visual.Abstractions;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Populator
{
    [AbsLog]
    public class GridContentPopulator : DataPopulator
    {
        /// <summary>
        /// Number of objects visible at once in the window, and also the target size when short
        /// groups are padded with fillers.
        /// </summary>
        [SerializeField] private int     gridViewSize = 6;
        [SerializeField] private int     scrollAmount = 1;
        /// <summary>
        /// When false, switching groups hides every base node and untoggles every group that has
        /// children before the new group is shown.
        /// </summary>
        [field: SerializeField] public bool    MultiGroupSelect { get; set; }
        [SerializeField] private int     rows         = 3;
        [SerializeField] private int     columns      = 5;
        [SerializeField] private Transform groupsContainer;

        [Sirenix.Serialization.OdinSerialize]
        private IGenericScroller _scroller;
        [Sirenix.Serialization.OdinSerialize]
        private IGridCollection _itemsGrid;
        [Sirenix.Serialization.OdinSerialize]
        private IGridCollection _groupsGrid;
        /// <summary>
        /// All objects of the active group in display order, with fillers appended; the window
        /// indexes into this list.
        /// </summary>
        private List<GameObject> _buttonGrid = new List<GameObject>();
        
        private readonly List<GameObject> _groupContent = new List<GameObject>();


        /// <summary>
        /// Index into _buttonGrid of the first visible object.
        /// </summary>
        private int   _gridAnchorPos;
        /// <summary>
        /// Last group passed to SetTogglesState; a repeat call with the same group is ignored.
        /// </summary>
        private ContentItem _currentlyActiveGroup;
        private List<GameObject> _fillerEmptyObjects = new List<GameObject>();


        private void Start()
        {
            // The column count is pushed to the items grid before the first refresh, so the first
            // layout already uses the configured columns.
            if (_itemsGrid != null)
            {
                _itemsGrid.Column = columns;
            }

            Refresh().Forget();
        }

        private void OnEnable()
        {
            // Handlers are attached on each enable and removed in OnDisable, so re-enabling the
            // component does not stack duplicate subscriptions.
            if (_scroller != null)
            {
                _scroller.ScrollUp   += MoveUp;
                _scroller.ScrollDown += MoveDown;
            }
        }

        private void OnDisable()
        {
            if (_scroller != null)
            {
                _scroller.ScrollUp   -= MoveUp;
                _scroller.ScrollDown -= MoveDown;
            }
        }

        public override ContentItem AddGroup(_Absorber.Infrastructure.Utility.ContentPopulator.ContentGroupCreationArguments creationArguments, bool shown)
        {
            ContentItem contentItem = base.AddGroup(creationArguments, shown);
            // Groups are reparented under groupsContainer, reset to its local origin, and their
            // child order is frozen.
            contentItem.ItemBehavior.GameObject.transform.SetParent(groupsContainer);
            contentItem.ItemBehavior.GameObject.transform.SetLocalPositionAndRotation(Vector3.zero, Quaternion.identity);
            contentItem.SetMutableChildOrder(false);
            return contentItem;
        }

        /// <summary>
        /// Pads a group with empty items: below gridViewSize it fills up to gridViewSize, otherwise
        /// it completes the last row to a multiple of columns.
        /// </summary>
        public void FillEmptyObjects(string groupName)
        {
            GameObject fillerOwner  = new GameObject();
            EmptyContentItem emptyContent = fillerOwner.AddComponent<EmptyContentItem>();

            List<string> keys = GetItemsInGroup(groupName);
            if (keys == null)
            {
                return;
            }
            

            // Example with columns 5 and gridViewSize 6: 3 items gives 3 fillers, 7 items gives
            // remainder 2 and 3 fillers, and 10 items returns without adding any.
            int c         = keys.Count;
            var remainder = c % columns;
            int fillCount;
            if (c >= gridViewSize)
            {
                if (remainder != 0)
                {
                    fillCount = columns - remainder;
                }
                else
                {
                    return;
                }
            }
            else
            {
                fillCount = gridViewSize - c;
            }

            // Caps the count below gridViewSize, so an empty group that would need 6 fillers gets
            // 5 with the defaults.
            fillCount = Mathf.Clamp(fillCount, 0, gridViewSize - 1);
            for (var i = 0; i < fillCount; i++)
            {
                // Each filler gets a distinct name "filler i" and the empty item as its content;
                // fillerOwner is recorded once per filler and destroyed after the loop.
                TryAddToGroup(groupName, new _Absorber.Infrastructure.Utility.ContentPopulator.ContentItemCreationArguments(emptyContent, $"filler {i}", null, false, false, null), out ContentItem item);
                _fillerEmptyObjects.Add(fillerOwner);
            }

            Destroy(fillerOwner);
            Refresh().Forget();
        }

        public override void MoveUp()
        {
            if(_scroller == null)
            {
                return;
            }

            _gridAnchorPos -= scrollAmount;
            _gridAnchorPos =  Mathf.Clamp(_gridAnchorPos, 0, _buttonGrid.Count - gridViewSize);
            Refresh().Forget();
        }

        public override void MoveDown()
        {
            if (_scroller == null)
            {
                return;
            }

            // With 15 objects and gridViewSize 6, the anchor can reach at most 9, so moving down
            // from 9 stays at 9.
            _gridAnchorPos += scrollAmount;
            _gridAnchorPos =  Mathf.Clamp(_gridAnchorPos, 0, _buttonGrid.Count - gridViewSize);
            Refresh().Forget();
        }

        protected override void SetTogglesState(ContentItem item, bool state)
        {
            // Re-selecting the current group returns early, even when the requested state differs.
            if (_currentlyActiveGroup == item)
            {
                return;
            }

            _currentlyActiveGroup = item;
            if (!MultiGroupSelect)
            {
                foreach (var node in this._baseNodes.Values)
                {
                    node.Hide();
                }

                SetGroupToggleState(false);
            }

            // The scroller is shown only while a group is being turned on and that group has more
            // children than fit in the window.
            _scroller?.SetVisibleState(state && item.ChildItems.Count > gridViewSize);
            if (state)
            {
                item.Show();
                item.ItemBehavior.IsToggled = true;
            }
            else
            {
                item.Hide();
            }

            // The list is rebuilt in ChildItems order; the old anchor is kept and corrected later
            // in UpdateGridView.
            _buttonGrid = item.ChildItems.Values.Select(x => x.ItemBehavior.GameObject).ToList();

            // Fillers are deactivated and moved to the end of their parent so they sort after the
            // real items.
            foreach (var filler in _fillerEmptyObjects)
            {
                if (filler == null)
                {
                    continue;
                }

                filler.SetActive(false);
                filler.transform.SetAsLastSibling();
            }

            // Number of slots the real children leave empty; it is negative when the group
            // overflows the window, and then no fillers are appended.
            int trueContentCount = gridViewSize - _buttonGrid.Count;
            for (int i = 0; i < trueContentCount && i < _fillerEmptyObjects.Count; i++)
            {
                _buttonGrid.Add(_fillerEmptyObjects[i]);
            }

            Refresh().Forget();
        }

        private void SetGroupToggleState(bool state)
        {
            foreach (ContentItem o in _baseNodes.Values)
            {
                // Only groups that have children are untoggled.
                if (o.ChildItems.Count > 0)
                {
                    o.ItemBehavior.IsToggled = state;
                }
            }
        }

        private void UpdateGridView()
        {
            // Pulls the anchor back when it points past the last full window, and never lets it go
            // below 0; for example, 4 objects with gridViewSize 6 give 0.
            if (_gridAnchorPos >= _buttonGrid.Count - gridViewSize)
            {
                _gridAnchorPos = Mathf.Clamp(_buttonGrid.Count - gridViewSize, 0, int.MaxValue);
            }

            // Everything is hidden first; then only indices from the anchor up to anchor +
            // gridViewSize − 1, capped at the list end, are activated.
            _buttonGrid.ForEach(contentObject =>
            {
                contentObject.SetActive(false);
            });

            int endPos = Mathf.Clamp(_gridAnchorPos + gridViewSize, 0, _buttonGrid.Count);
            for (int i = _gridAnchorPos; i < endPos; ++i)
            {
                _buttonGrid[i].SetActive(true);
            }
        }

        protected override async UniTask RefreshView(CancellationToken token)
        {
            // Delays by one frame; this wait is cancelled when the component is destroyed, not by
            // the token argument.
            await UniTask.NextFrame(destroyCancellationToken);
            await base.RefreshView(token);
            // The window is applied after the base refresh has finished, then the scroll controls
            // and grid layouts are updated from the final anchor.
            UpdateGridView();
            UpdateGridUpDownButtons();
            _scroller?.UpdateScrollBar(_buttonGrid.Count, gridViewSize, _gridAnchorPos);
            _groupsGrid?.UpdateCollection();
            _itemsGrid?.UpdateCollection();
        }

        private void UpdateGridUpDownButtons()
        {
            if(_scroller == null)
            {
                return;
            }

            // Up is enabled when anything lies before the window, down when objects remain after
            // it.
            _scroller.SetUpState(_gridAnchorPos > 0);
            _scroller.SetDownState(_gridAnchorPos < _buttonGrid.Count - gridViewSize);
        }

        private bool ValidateContainerPrefab(GameObject prefab)
        {
            return prefab != null && prefab.GetComponent<IGridCollection>() != null;
        }
    }
}
