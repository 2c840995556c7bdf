/*
 * Boolean item tagged SelectedState that records whether a model is selected. IsSelected reads and
 * writes the base Value, and ItemType exposes the same tag.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelSelectionStateItem : BoolItem
    {
        [NonSerialized]
        public const ModelItemId ItemType = ModelItemId.SelectedState;

        protected override ValueType Type => ModelItemId.SelectedState;

        public bool IsSelected
        {
            get => Value;
            set => Value = value;
        }

        public ModelSelectionStateItem(bool isSelected) : base(isSelected)
        {
        }
    }
}
