// Stand-in for Zenject's TickableManager/InitializableManager/DisposableManager: runs the bound IInitializable, ITickable, ILateTickable, IFixedTickable, IDisposable and ILateDisposable objects of one container.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenject
{
    public class LifecycleManager
    {
        readonly DiContainer container;
        List<ITickable> tickables = new List<ITickable>();
        List<ILateTickable> lateTickables = new List<ILateTickable>();
        List<IFixedTickable> fixedTickables = new List<IFixedTickable>();
        List<IDisposable> disposables = new List<IDisposable>();
        List<ILateDisposable> lateDisposables = new List<ILateDisposable>();
        bool initialized;
        bool disposed;

        public LifecycleManager(DiContainer container)
        {
            this.container = container;
        }

        public bool IsInitialized => initialized;

        /// <summary>Resolves the bound life-cycle objects and calls IInitializable.Initialize on each.</summary>
        public void Initialize()
        {
            if (initialized) return;
            initialized = true;
            // These lists are fixed once here; Zenject's TickableManager also takes tickables
            // added or removed later through its Add and Remove.
            tickables = Distinct(container.ResolveAll<ITickable>());
            lateTickables = Distinct(container.ResolveAll<ILateTickable>());
            fixedTickables = Distinct(container.ResolveAll<IFixedTickable>());
            disposables = Distinct(container.ResolveAll<IDisposable>());
            lateDisposables = Distinct(container.ResolveAll<ILateDisposable>());
            foreach (var initializable in Distinct(container.ResolveAll<IInitializable>()))
            {
                Run(initializable.Initialize);
            }
        }

        public void Tick()
        {
            if (!initialized || disposed) return;
            foreach (var t in tickables.ToArray()) Run(t.Tick);
        }

        public void LateTick()
        {
            if (!initialized || disposed) return;
            foreach (var t in lateTickables.ToArray()) Run(t.LateTick);
        }

        public void FixedTick()
        {
            if (!initialized || disposed) return;
            foreach (var t in fixedTickables.ToArray()) Run(t.FixedTick);
        }

        /// <summary>Disposes in reverse order of binding, then the late disposables.</summary>
        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            foreach (var d in Enumerable.Reverse(disposables)) Run(d.Dispose);
            foreach (var d in Enumerable.Reverse(lateDisposables)) Run(d.LateDispose);
        }

        static List<T> Distinct<T>(List<T> items) => items.Where(i => i != null).Cast<object>().Distinct(ReferenceEqualityComparer.Instance).Cast<T>().ToList();

        /// <summary>
        /// Errors are logged and the loop goes on; Zenject's InitializableManager instead rethrows
        /// a failing Initialize, wrapped.
        /// </summary>
        static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
            }
        }
    }
}
