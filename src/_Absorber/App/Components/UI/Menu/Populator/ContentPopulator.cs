/*
 * Shows a scrolling window of gridViewSize items over a flat list built from the inherited
 * _baseNodes: each top-level item, followed by its children when that node is on. Scroller up/down
 * events move the window's anchor by one row and request a Refresh. RefreshView waits a frame,
 * rebuilds the flat list, runs the base refresh, waits again, then shows only the rows in the
 * window. It then syncs the up/down buttons, the scroll bar and the grid collection to the new
 * anchor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.App.Components.UI.Receiver.Abstract;
using _Absorber.App.Visual.Abstractions;
using _Absorber.Core;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Infrastructure.Visual.Abstractions;
using Cysharp.Threading.Tasks;
using Sirenix.Serialization;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Populator
{
    /// <summary>
    /// Runs this component's Unity callbacks before scripts at the default order.
    /// </summary>
    [DefaultExecutionOrder(-100)]
    [AbsLog]
    public class ContentPopulator : DataPopulator
    {
        [OdinSerialize]
        private IGenericScroller _scroller;

        [SerializeField]
        private int gridViewSize = 6;

        /// <summary>
        /// Flattened rows in display order; it is cleared on enable and rebuilt on every refresh,
        /// so indices are only valid until the next rebuild.
        /// </summary>
        private List<IContentItemBehavior> _buttonGrid = new List<IContentItemBehavior>();
        
        /// <summary>
        /// Index of the first visible row; moves keep it within 0 to Count - gridViewSize.
        /// </summary>
        private int _gridAnchorPos;


        [SerializeField]
        private IGridCollection _gridCollection;

        [SerializeField]
        private float _scrollStepDelay;
        
        private void OnEnable()
        {
            _buttonGrid.Clear();
            
            if (_scroller != null)
            {
                _scroller.ScrollUp += MoveUp;
                _scroller.ScrollDown += MoveDown;
            }
            
            Refresh().Forget();
        }

        private void OnDisable()
        {
            if (_scroller != null)
            {
                _scroller.ScrollUp -= MoveUp;
                _scroller.ScrollDown -= MoveDown;
            }
        }

        protected override async UniTaskVoid ScrollToIndex(int itemIndex)
        {        
            // Example: with 20 rows, gridViewSize 6 and anchor 2, itemIndex 17 clamps to 14,
            // giving 12 MoveDown steps.
            int distance = Mathf.Clamp(itemIndex,0,_buttonGrid.Count - gridViewSize) - _gridAnchorPos;
            bool movingUp = Mathf.Sign(distance) < 0;
            distance = Mathf.Abs(distance);
            
            for (int i = 0; i < distance; i++)
            {
                if (movingUp) {
                    MoveUp();
                }
                else {
                    MoveDown();
                }
                // Each step fires its own Refresh, and the delay spaces the steps so the list
                // visibly scrolls.
                await UniTask.Delay(TimeSpan.FromSeconds(_scrollStepDelay));
            }
        }

        public override void MoveUp()
        {
            if (_scroller == null)
                return;
            
            _gridAnchorPos--;
            // Stops the anchor from moving past the last full window, e.g. 10 rows with a window
            // of 6 caps it at 4.
            _gridAnchorPos = Mathf.Clamp(_gridAnchorPos,0,_buttonGrid.Count - gridViewSize);
            Refresh().Forget();
        }

        public override void MoveDown()
        {
            if (_scroller == null)
                return;
            
            _gridAnchorPos++;
            _gridAnchorPos = Mathf.Clamp(_gridAnchorPos, 0, _buttonGrid.Count - gridViewSize);

            Refresh().Forget();
        }

        protected override async UniTask RefreshView(CancellationToken token)
        {
            // Cancelling the token at either frame wait stops the refresh before the later steps
            // run.
            await UniTask.NextFrame(token);
            
            // Children of nodes that are off are left out, so collapsing a node shortens the list.
            UpdateButtonGrid();

            
            await base.RefreshView(token);
            await UniTask.NextFrame(token);
            
            UpdateGridView();
            UpdateGridUpDownButtons();

            _scroller?.UpdateScrollBar(_buttonGrid.Count, gridViewSize, _gridAnchorPos);
            _gridCollection?.UpdateCollection();
        }

        private void UpdateButtonGrid()
        {
            _buttonGrid.Clear();

            foreach (var node in _baseNodes.Values)
            {
                _buttonGrid.Add(node.ItemBehavior);
                if (node.IsOn)
                {
                    foreach (var child in node.ChildItems.Values)
                    {
                        _buttonGrid.Add(child.ItemBehavior);
                    }
                }
            }
        }
        
        private void UpdateGridView()
        {
            if (_buttonGrid.Count < 1)
            {
                return;
            }

            // When the list has shrunk, the anchor is pulled back so the window ends at the last
            // row, e.g. anchor 7 with 10 rows becomes 4.
            if (_gridAnchorPos>_buttonGrid.Count - gridViewSize)
            {
                _gridAnchorPos = Mathf.Clamp(_buttonGrid.Count - gridViewSize,0,int.MaxValue);
            }

            // Hides every row first, so rows outside the window stay hidden.
            foreach (var item in _buttonGrid)
            {
                item.GameObject.SetActive(false);
            }
            // Exclusive end of the window, capped at Count: anchor 4 with 10 rows gives 10, and a
            // list of 3 rows gives 3.
            var upperLimit = Mathf.Clamp(_gridAnchorPos + gridViewSize,0, _buttonGrid.Count);

            _gridAnchorPos = Mathf.Clamp(_gridAnchorPos, 0, Mathf.Max(_buttonGrid.Count - gridViewSize, 1));
            
            for (var i = _gridAnchorPos; i < upperLimit; i++)
            {
                _buttonGrid.ElementAt(i).GameObject.SetActive(true);
            }
        }

        private void UpdateGridUpDownButtons()
        {
            if (_scroller == null)
                return;
            
            // Up is enabled unless the view is at the top, and down while rows remain below the
            // window.
            _scroller.SetUpState(_gridAnchorPos>0);
            _scroller.SetDownState(_gridAnchorPos<_buttonGrid.Count - gridViewSize);
        }

        private static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            // Runs at the start of each play session; a logger already created is dropped so the
            // next Logger access fetches a new one.
            if(_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<ContentPopulator>());
            }
        }

        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new Lazy<Microsoft.Extensions.Logging.ILogger>(() => ZLog.GetLogger<ContentPopulator>());
    }
}
