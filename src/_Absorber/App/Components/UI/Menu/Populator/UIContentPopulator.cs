/*
 * Lists groups and their items as rows in a scroll view and moves the content so that a given row
 * index comes into view. Row height is measured once, from the first item added as a base node.
 * ScrollToIndex counts the visible rows, each group plus the children of open groups, to decide
 * whether to move this RectTransform and how far.
 */
using _Absorber.App.Visual.Abstractions;
using _Absorber.Core.Extensions;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.UI;

namespace _Absorber.App.Components.UI.Menu.Populator
{
    [AbsLog]
    [DefaultExecutionOrder(-100)]
    public class UIContentPopulator : DataPopulator
    {
        [SerializeField] private int            _maxElements;
        [SerializeField] private ScrollRect     _scrollRect;
        /// <summary>
        /// −1 marks the height as not yet measured.
        /// </summary>
        private float                           _elementHeight = -1;
        private RectTransform                  _rectTransform;

        void Start()
        {
            _rectTransform = this.GetComponent<RectTransform>();
        }

        protected override bool TryAddToBaseNodes(string itemName, ContentItem item)
        {
            bool success = base.TryAddToBaseNodes(itemName, item);
            if (!success)
            {
                return false;
            }

            // Every row is assumed to share the first item's height.
            if (_elementHeight < 0)
            {
                _elementHeight = item.ItemBehavior.GameObject.GetComponent<RectTransform>().sizeDelta.y;
            }

            return success;
        }

        protected override async UniTaskVoid ScrollToIndex(int itemIndex)
        {
            bool hasInertia = false;
            // Inertia is switched off while jumping, so the ScrollRect does not keep moving the
            // content afterwards; it is restored on both exit paths.
            if (_scrollRect != null)
            {
                hasInertia = _scrollRect.inertia;
                _scrollRect.inertia = false;
            }

            int visible = 0;
            foreach (var group in _baseNodes.Values)
            {
                visible++;
                if (group.IsOn)
                {
                    foreach (var item in group.ChildItems.Values)
                    {
                        visible++;
                    }
                }
            }

            // When all rows fit within _maxElements, nothing scrolls.
            if (visible < _maxElements)
            {
                if (_scrollRect != null)
                {
                    _scrollRect.inertia = hasInertia;
                }

                return;
            }
            

            // Example: 12 visible rows with _maxElements 8 clamp index 10 to 4; with 40-unit rows,
            // the content's y becomes 160.
            itemIndex = Mathf.Clamp(itemIndex, 0, visible - _maxElements);

            var scrollMagnitude = itemIndex * _elementHeight;


            var anchoredPosition = _rectTransform.anchoredPosition;
            anchoredPosition.y = scrollMagnitude;;
            _rectTransform.anchoredPosition = anchoredPosition;
            // Two frames pass before inertia is restored.
            await UniTask.NextFrame();
            await UniTask.NextFrame();

            if (_scrollRect != null)
            {
                _scrollRect.inertia = hasInertia;
            }
        }
    }
}
