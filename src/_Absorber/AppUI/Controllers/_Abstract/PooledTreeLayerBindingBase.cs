/*
 * Takes one visual of type T from a shared pool as soon as the binding is constructed and keeps it
 * for its whole life, moving it into whichever tree cell it is bound to. Bind detaches from any
 * previous cell before attaching to the new one, then runs the Bind hook. Unbind acts only for the
 * cell currently holding the visual, and Dispose releases the visual's pool handle.
 */
using System;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers._Abstract
{
    public abstract class PooledTreeLayerBindingBase<T> : TreeLayerBindingBase where T : VisualElement, new()
    {
        private class BindingInstance<T1> : IDisposable where T1 : VisualElement, new()
        {
            public readonly VisualElement Target;
            public readonly T1 ActiveVisual;

            public BindingInstance(VisualElement target, T1 activeVisual)
            {
                Target = target;
                ActiveVisual = activeVisual;
                
                target.Add(ActiveVisual);
            }

            public void Dispose()
            {
                Target.Remove(ActiveVisual);
            }
        }
        
        /// <summary>
        /// One pool per closed generic type T, shared by all bindings with that element type and
        /// created on first use.
        /// </summary>
        private static readonly Lazy<VisualElementPool<T>> LazyPool = new(
            () => new VisualElementPool<T>(true, 20, 10000));

        private static VisualElementPool<T> Pool => LazyPool.Value;

        private BindingInstance<T> _currentBinding;
        
        protected T Visuals => _activeVisual;

        private readonly T _activeVisual;
        private readonly IDisposable _visualHandle;

        protected PooledTreeLayerBindingBase(TreeView view, TreeTraversalTarget parentTarget) : base(view, parentTarget)
        {
            _visualHandle = Pool.Get(out _activeVisual);
        }
        
        protected PooledTreeLayerBindingBase(TreeView view) : base(view)
        {
            _visualHandle = Pool.Get(out _activeVisual);
        }

        public sealed override void Bind(VisualElement target)
        {
            if (_currentBinding != null && _currentBinding.Target != target)
            {
                // The Unbind hook runs while the visual is still in the old cell; only then is the
                // visual removed from it.
                Unbind();
                _currentBinding.Dispose();
            }

            _currentBinding = new BindingInstance<T>(target, _activeVisual);
            
            Bind();
        }

        public sealed override void Unbind(VisualElement target)
        {
            if (_currentBinding == null)
                return;

            if (_currentBinding.Target != target)
            {
                return;
            }
            
            Unbind();

            _currentBinding.Dispose();
            _currentBinding = null;
        }

        protected virtual void Bind()
        {
        }

        protected virtual void Unbind()
        {
        }

        public override void Dispose()
        {
            // Checked before base.Dispose, which sets IsDisposed, so the pool handle is released
            // only once.
            if (IsDisposed) return;
            base.Dispose();
            _currentBinding?.Dispose();
            _visualHandle.Dispose();

            _currentBinding = null;
        }
    }
}
