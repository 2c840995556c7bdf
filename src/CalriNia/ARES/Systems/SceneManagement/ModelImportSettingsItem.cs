/*
 * Acts as an empty container item keyed ModelItemId.ImportSettings; it declares no values of its
 * own.
 */
using System;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class ModelImportSettingsItem : BaseSerializableItem
    {
        [NonSerialized]
        public new const ModelItemId ItemType = ModelItemId.ImportSettings;

        protected override ValueType Type => ModelItemId.ImportSettings;

        public ModelImportSettingsItem()
        {
        }
    }
}
