/*
 * String item tagged with the space Name id. It overrides the base Name, so reading or setting the
 * name goes straight to the stored Value.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SpaceNameItem : StringItem
    {
        [NonSerialized]
        public const AresSpaceItemId ItemType = AresSpaceItemId.Name;

        protected override ValueType Type => AresSpaceItemId.Name;

        public override string Name
        {
            get => Value;
            set => Value = value;
        }

        public SpaceNameItem(string name) : base(name)
        {
        }
    }
}
