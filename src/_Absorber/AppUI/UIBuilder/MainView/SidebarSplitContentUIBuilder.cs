/*
 * Creates a vertical two pane split view whose first pane starts at a fixed 500 pixel height.
 */
using _Absorber.AppUI.UIBuilder._Abstract;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.UIBuilder.MainView
{
    [CreateAssetMenu(fileName = "newSidebarSplit", menuName = "UIBuilder/SidebarSplit")]
    public class SidebarSplitContentUIBuilder : UIElementBuilder
    {
        /// <summary>
        /// Index 0 marks the first pane as the fixed one; the other pane takes the remaining space.
        /// </summary>
        protected override VisualElement CreateElement() =>
            new TwoPaneSplitView(0, 500.0f, TwoPaneSplitViewOrientation.Vertical);

        protected override void ModifyElement(VisualElement root)
        {
        }
    }
}
