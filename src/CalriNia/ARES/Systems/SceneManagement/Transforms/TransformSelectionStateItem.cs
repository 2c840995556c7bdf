/*
 * Wraps a transform's selection state as a bool item tagged TransformItemId.SelectedState, with
 * IsSelected reading and writing the base Value.
 */
using CalriNia.VeldeLin.Definitions.Transforms;
using System;

namespace CalriNia.ARES.Systems.SceneManagement.Transforms
{
    public class TransformSelectionStateItem : BoolItem
    {
        [NonSerialized]
		public const TransformItemId ItemType = TransformItemId.SelectedState;

        protected override ValueType Type
        {
            // Matches ItemType, so both the static constant and the instance Type identify
            // selection-state items.
            get { return TransformItemId.SelectedState; }
        }

        public bool IsSelected
        {
            get { return Value; }
            set { Value = value; }
        }

        public TransformSelectionStateItem(bool isSelected) : base(isSelected)
        {
        }
    }
}
