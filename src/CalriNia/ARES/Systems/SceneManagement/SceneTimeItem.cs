/*
 * Leaf holding the scene's save time as a string, stored under the key SceneItemId.SavedTime in
 * its parent.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class SceneTimeItem : StringItem
    {
        [NonSerialized]
        public const SceneItemId ItemType = SceneItemId.SavedTime;

        protected override ValueType Type => SceneItemId.SavedTime;

        public SceneTimeItem(string savingTime) : base(savingTime)
        {
        }
    }
}
