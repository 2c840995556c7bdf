/*
 * Abstract base for a scrollable list item that records its own destruction and shows or hides its
 * Element; subclasses supply the value, the actions, the scaling and the update logic.
 */
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.ScrollableLists.Tests
{
    public abstract class BaseScrollableList_Item : MonoBehaviour, IListItem
    {
        private bool _isDestroyed;

        GameObject IListItem.gameObject => base.gameObject;

        public abstract object Value { get; set; }

        public abstract CalriNiaScrollableListActionsContainer ListItemActionContainer { get; set; }

        public abstract void RefreshScale();

        public abstract void UpdateItem();

        public bool IsMergeButtonActive { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>
        /// Requires the item to have a RectTransform, because the cast yields null otherwise.
        /// </summary>
        public virtual Vector2 Scale => (transform as RectTransform).sizeDelta;

        public bool IsDestroyed => _isDestroyed;

        public bool IsEmpty { get; set; }

        public GameObject Element;

        public void Destroy()
        {
            // Resolves to Unity's Object.Destroy, which defers the destruction, so IsDestroyed
            // stays false until OnDestroy runs.
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            _isDestroyed = true;
        }

        public void ShowItem(bool value)
        {
            Element.SetActive(value);
        }
    }
}
