/*
 * Builds the Visuals parent node of the layers tree with four fixed checkbox children: assets,
 * cameras, favorite pins and map pins. Each child creates its row controller in its constructor
 * and attaches it to its pooled element on initialization. The parent does no work on Bind or
 * Unbind. It tracks its children in a list so that Dispose can dispose them after its own base
 * disposal.
 */
using System.Collections.Generic;
using UnityEngine.UIElements;
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Controllers._Abstract;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.VisualsBindings
{
    [AbsLogAttribute("")]
    public partial class VisualsLayerBinding : PooledTreeLayerBindingBase<StyledLabelPlain>
    {
        private readonly List<VisualsLayerItemBinding> _childLookup = new List<VisualsLayerItemBinding>();

        public VisualsLayerBinding(TreeView view) : base(view)
        {
            
        }

        protected override void InitializeInternal()
        {
            base.InitializeInternal();
            Visuals.LocalizedText = Locale_Titles.Visuals;
            // AddItem uses its default rebuildTree of true, so each of these four adds asks for a
            // tree rebuild.
            AddItem(VisualsLayerItemType.Assets);
            AddItem(VisualsLayerItemType.Cameras);
            AddItem(VisualsLayerItemType.FavoritesPins);
            AddItem(VisualsLayerItemType.MapPins);
        }

        protected override void Bind()
        {
            
        }

        protected override void Unbind()
        {
            
        }

        /// <summary>
        /// Each child gets this node's TreeTraversalTarget as its parent target, which places it
        /// under the Visuals node.
        /// </summary>
        private void AddItem(VisualsLayerItemType childType, bool rebuildTree = true)
        {
            var newChild = new VisualsLayerItemBinding(View, TreeTraversalTarget, childType);
            _childLookup.Add(newChild);
            AddChild(newChild, rebuildTree: rebuildTree);
        }

        public override void Dispose()
        {
            base.Dispose();
            foreach (var child in _childLookup)
            {
                child.Dispose();
            }
            _childLookup.Clear();
        }
    }
    
    public class VisualsLayerItemBinding : PooledTreeLayerBindingBase<CheckBoxIconListViewElement>
    {
        /// <summary>
        /// The controller is readonly and created in the constructor, so Bind and Unbind call it
        /// without null checks.
        /// </summary>
        private readonly VisualsLayerItemBindingController _controller;
        
        public VisualsLayerItemBinding(TreeView view, TreeTraversalTarget parentTarget, VisualsLayerItemType type) : base(view, parentTarget)
        {
            _controller = new VisualsLayerItemBindingController(type);
        }

        protected override void InitializeInternal()
        {
            base.InitializeInternal();
            _controller.OnSerialize(Visuals);
        }

        protected override void Bind()
        {
            _controller.Bind();
        }

        protected override void Unbind()
        {
            _controller.Unbind();
        }
    }
}
