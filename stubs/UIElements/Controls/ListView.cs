// Stand-in for Unity's UnityEngine.UIElements.ListView (UI Toolkit): a list of rows for the items of itemsSource.
using System;
using System.Collections;

namespace UnityEngine.UIElements
{
    public class ListView : BaseListView
    {
        public ListView() { }

        public ListView(IList itemsSource, float itemHeight = -1f, Func<VisualElement> makeItem = null, Action<VisualElement, int> bindItem = null)
        {
            if (itemHeight > 0f)
                fixedItemHeight = itemHeight;
            this.makeItem = makeItem;
            this.bindItem = bindItem;
            this.itemsSource = itemsSource;
        }

        /// <summary>
        /// Unity's ListView.UxmlSerializedData derives from BaseListView.UxmlSerializedData, but
        /// this stub's derives from VisualElement.UxmlSerializedData, so it carries no list
        /// attributes.
        /// </summary>
        [Serializable]
        public new class UxmlSerializedData : VisualElement.UxmlSerializedData
        {
            public override object CreateInstance() => new ListView();
        }
    }
}
