/*
 * String item tagged as the model's SourceDisplayPath. Path reads and writes the base Value, and
 * ItemType repeats the tag as a compile-time constant.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelPathItem : StringItem
    {
        [NonSerialized]
        public const ModelItemId ItemType = ModelItemId.SourceDisplayPath;

        protected override ValueType Type => ModelItemId.SourceDisplayPath;

        public string Path
        {
            get => Value;
            set => Value = value;
        }

        public ModelPathItem(string path) : base(path)
        {
        }
    }
}
