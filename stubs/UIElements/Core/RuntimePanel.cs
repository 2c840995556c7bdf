// Stand-in for Unity's UnityEngine.UIElements.RuntimePanel (UI Toolkit): a player panel: the root of a UIDocument tree, its focus, its scheduler and repaint pass.
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    internal sealed class RuntimePanel : IRuntimePanel
    {
        private sealed class PanelRoot : VisualElement
        {
        }

        internal RuntimePanel(PanelSettings settings)
        {
            panelSettings = settings;
            focusController = new FocusController();
            visualTree = new PanelRoot { name = "PanelRoot", focusable = false };
            visualTree.AddToClassList("unity-panel");
            visualTree.SetPanel(this);
            // A player panel fills the screen.
            visualTree.SetLayout(new Rect(0f, 0f, Screen.width, Screen.height));
        }

        public PanelSettings panelSettings { get; }
        public VisualElement visualTree { get; }
        public EventDispatcher dispatcher { get; } = new EventDispatcher();
        public ContextType contextType => ContextType.Player;
        public FocusController focusController { get; }
        public bool isDirty => true;

        /// <summary>One frame of the panel: scheduled items, the layout pass (first geometry and custom styles of new elements), then the repaint pass (generateVisualContent).</summary>
        internal void Update()
        {
            VisualElementScheduler.UpdatePanel(this);
            // No flexbox layout runs in this pass, which only sends first-attach custom-style and
            // geometry events; Unity computes sizes and positions here.
            Layout(visualTree);
            Repaint(visualTree);
        }

        private static void Layout(VisualElement e)
        {
            e.ResolveAfterAttach();
            foreach (VisualElement child in e.hierarchy.Children())
            {
                if (child.panel != null)
                    Layout(child);
            }
        }

        private static void Repaint(VisualElement e)
        {
            e.Repaint();
            foreach (VisualElement child in e.hierarchy.Children())
                Repaint(child);
        }

        public VisualElement Pick(Vector2 point)
        {
            var picked = new List<VisualElement>();
            PickAll(point, picked);
            return picked.Count > 0 ? picked[0] : null;
        }

        public VisualElement PickAll(Vector2 point, List<VisualElement> picked)
        {
            PickRecursive(visualTree, point, picked);
            return picked?.Count > 0 ? picked[0] : null;
        }

        private static void PickRecursive(VisualElement e, Vector2 point, List<VisualElement> picked)
        {
            if (e.resolvedStyle.display == DisplayStyle.None)
                return;
            IEnumerable<VisualElement> children = e.hierarchy.Children();
            var list = new List<VisualElement>(children);
            for (int i = list.Count - 1; i >= 0; i--)
                PickRecursive(list[i], point, picked);
            if (e.pickingMode == PickingMode.Position && e.visible && e.worldBound.Contains(point))
                picked?.Add(e);
        }
    }
}
