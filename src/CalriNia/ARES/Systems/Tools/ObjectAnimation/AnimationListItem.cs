/*
 * A list row for one animation clip that shows the clip's name. A highlighted entry hides the
 * background renderer and shows the highlight panel; otherwise the reverse.
 */
using CalriNia.ARES.GlobalGUI;
using UnityEngine;

namespace CalriNia.ARES.Systems.Tools.ObjectAnimation
{
    public class AnimationListItem : GenericListItem<AnimationListItemDataContainer>
    {
        public GameObject HightlightedPanel;


        /// <summary>
        /// The cast throws if Value holds anything other than this container type.
        /// </summary>
        public AnimationListItemDataContainer AnimationListItemDataContainer => (AnimationListItemDataContainer)Value;

        protected override string GetItemName() => AnimationListItemDataContainer.AnimationClip.name;

        public override void UpdateItem()
        {
            base.UpdateItem();
            UpdateState(AnimationListItemDataContainer);
        }

        private void UpdateState(AnimationListItemDataContainer value)
        {
            _background.GetComponent<MeshRenderer>().enabled = !value.IsHighlighted;

            HightlightedPanel.SetActive(value.IsHighlighted);
        }
    }
}
