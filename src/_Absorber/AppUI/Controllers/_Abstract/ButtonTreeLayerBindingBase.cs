/*
 * Wraps a pooled CheckBoxListViewElement row and drives it with a controller of type T. The
 * controller is created with new() during initialization and serialized against that row's visual,
 * and binding or unbinding the row's cell is forwarded to it.
 */
using _Absorber.AppUI.Builder.Elements.Lists;
using Ulink.Runtime;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers._Abstract
{
    public class ButtonTreeLayerBindingBase<T> : PooledTreeLayerBindingBase<CheckBoxListViewElement>
        where T : IUlinkController, new()
    {
        private T _controller;

        public ButtonTreeLayerBindingBase(TreeView view) : base(view)
        {
        }

        protected override void InitializeInternal()
        {
            base.InitializeInternal();
            _controller = new T();
            _controller.OnSerialize(Visuals);
        }

        protected override void Bind()
        {
            // The null-conditional keeps Bind harmless if the cell is bound before
            // InitializeInternal has created the controller.
            _controller?.Bind();
        }

        protected override void Unbind()
        {
            _controller?.Unbind();
        }
    }
}
