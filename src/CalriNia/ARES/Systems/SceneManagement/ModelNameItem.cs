/*
 * Holds a model's display name under ModelItemId.Name; ModelDataItem adds it with the last segment
 * of the model's path.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelNameItem : StringItem
    {
        [NonSerialized]
        public new const ModelItemId ItemType = ModelItemId.Name;

        protected override ValueType Type => ModelItemId.Name;

        public override string Name
        {
            get => Value;
            set => Value = value;
        }

        public ModelNameItem(string name) : base(name)
        {
        }
    }
}
