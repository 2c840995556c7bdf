using System;
using System.IO;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using Xunit;

namespace Tests.Absorber
{
    // Tests that drive the engine stand-in share its global state (scenes, time, singletons):
    // they run one at a time, each on a fresh engine with its own data folders.
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class AbsorberEngineCollection
    {
        public const string Name = "Absorber engine";
    }

    public abstract class AbsorberEngineTest : IDisposable
    {
        protected readonly string Root;

        protected AbsorberEngineTest()
        {
            Engine.Reset();
            Root = Path.Combine(Path.GetTempPath(), "absorber-core-" + Guid.NewGuid().ToString("N"));
            Engine.SetPaths(Root);
        }

        /// <summary>Waits for a UniTask the way the app does: the frame loop keeps running until it ends.</summary>
        protected static T Await<T>(UniTask<T> task)
        {
            var awaiter = task.GetAwaiter();
            for (int i = 0; i < 1000 && !awaiter.IsCompleted; i++)
            {
                Engine.Tick(0.01f);
                Thread.Sleep(2);
            }
            return awaiter.GetResult();
        }

        protected static void Await(UniTask task)
        {
            var awaiter = task.GetAwaiter();
            for (int i = 0; i < 1000 && !awaiter.IsCompleted; i++)
            {
                Engine.Tick(0.01f);
                Thread.Sleep(2);
            }
            awaiter.GetResult();
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(Root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
