// Stand-in for Unity's UnityEngine.UIElements.TreeView (UI Toolkit): a tree view.
using System;
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public class TreeView : BaseTreeView
    {
        public TreeView() { }

        public TreeView(Func<VisualElement> makeItem, Action<VisualElement, int> bindItem)
        {
            this.makeItem = makeItem;
            this.bindItem = bindItem;
        }

        [Serializable]
        public new class UxmlSerializedData : VisualElement.UxmlSerializedData
        {
            public override object CreateInstance() => new TreeView();
        }
    }
}
