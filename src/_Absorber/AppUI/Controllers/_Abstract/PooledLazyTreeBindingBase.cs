/*
 * Defers both the row visual and the controller until they are first needed. The visual comes from
 * a pool shared by all bindings with the same TElement, taken on first access to Visuals. The
 * controller is built on the first Bind through CreateController followed by OnSerialize against
 * that visual. Binding a cell attaches the visual, runs the Bind hook, then binds the controller;
 * unbinding reverses these steps and detaches the visual.
 */
using System;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers._Abstract
{
    [AbsLog]
    public abstract class PooledLazyTreeBindingBase<TElement, TController> : TreeLayerBindingBase
        where TElement : VisualElement, new()
            where TController : class, IUlinkController
    {
        /// <summary>
        /// Records which cell the visual was added to, and removes it from that same cell on
        /// Dispose.
        /// </summary>
        private class BindingInstance<T> : IDisposable where T : VisualElement, new()
        {
            public readonly VisualElement Target;
            public readonly T ActiveVisual;

            public BindingInstance(VisualElement target, T activeVisual)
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
        /// The pool is static per closed generic type, so bindings sharing TElement draw from one
        /// pool created on first use.
        /// </summary>
        private static readonly Lazy<VisualElementPool<TElement>> LazyPool = new(
            () => new VisualElementPool<TElement>(true, 20, 10000));

        private static VisualElementPool<TElement> Pool => LazyPool.Value;

        private BindingInstance<TElement> _currentBinding;

        protected TElement Visuals
        {
            get
            {
                // When no visual is held yet, one is taken from the pool and kept in
                // _activeVisual, so later reads return the same element.
                var current = _activeVisual;
                return current ?? GetVisualFromPool();
            }
        }

        protected TController Controller => _activeController;
        private TController _activeController;
        private TElement _activeVisual;
        private IDisposable _visualHandle;

        protected PooledLazyTreeBindingBase(TreeView view, TreeTraversalTarget parentTarget) : base(view, parentTarget)
        {
        }

        protected PooledLazyTreeBindingBase(TreeView view) : base(view)
        {
        }

        public sealed override void Bind(VisualElement target)
        {
            // A binding moved to a new cell first fully unbinds from its previous cell, releasing
            // the controller there and detaching the visual.
            if (_currentBinding != null && _currentBinding.Target != target)
            {
                Unbind(_currentBinding.Target);
            }

            _currentBinding = new BindingInstance<TElement>(target, Visuals);
            
            Bind();
            // The hook runs before the controller is created, so overrides of Bind cannot rely on
            // Controller during the first bind.
            _activeController ??= CreateControllerInternal();
            
            _activeController.Bind();
        }

        public sealed override void Unbind(VisualElement target)
        {
            if (_currentBinding == null)
                return;

            // A recycled cell may ask to unbind a binding that has since moved elsewhere; that
            // request is ignored.
            if (_currentBinding.Target != target)
            {
                return;
            }
            
            // The controller is unbound only for the cell that currently holds the row.
            _activeController?.Unbind();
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

        private TElement GetVisualFromPool()
        {
            _visualHandle?.Dispose();
            _visualHandle = Pool.Get(out _activeVisual);
            return _activeVisual;
        }

        private TController CreateControllerInternal()
        {
            var controller = CreateController(Visuals);
            controller.OnSerialize(Visuals);
            return controller;
        }

        protected abstract TController CreateController(TElement visuals);

        public override void Dispose()
        {
            base.Dispose();
            // The base disposes children first. Then the controller, the cell attachment and the
            // pool handle are released, and all fields are cleared, so a later Visuals access
            // would take a new visual from the pool.
            if (_activeController is IDisposable disposable) disposable.Dispose();
            
            _currentBinding?.Dispose();
            _visualHandle?.Dispose();
            
            _activeController = null;
            _currentBinding = null;
            _visualHandle = null;
            _activeVisual = null;
        }
        
        #region Callbacks

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<PooledLazyTreeBindingBase<TElement, TController>>());
            }
        }
        
        static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<PooledLazyTreeBindingBase<TElement, TController>>());
        static ILogger Logger => _loggerLazy.Value;

        #endregion
    }
}
