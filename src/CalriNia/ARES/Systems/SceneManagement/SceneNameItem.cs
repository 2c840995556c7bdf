/*
 * Scene name leaf keyed by SceneItemId.Name; its Name reads and writes the stored value, so Name
 * always equals Value.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneNameItem : StringItem
    {
        [NonSerialized]
        public const SceneItemId ItemType = SceneItemId.Name;

        protected override ValueType Type => SceneItemId.Name;

        public SceneNameItem(string name) : base(name)
        {
        }

        public override string Name { get => ItemValue; set => ItemValue = value; }
    }
}
