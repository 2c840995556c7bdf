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
            RunFramesUntil(() => awaiter.IsCompleted);
            return awaiter.GetResult();
        }

        protected static void Await(UniTask task)
        {
            var awaiter = task.GetAwaiter();
            RunFramesUntil(() => awaiter.IsCompleted);
            awaiter.GetResult();
        }

        /// <summary>Runs up to 1000 frames of 0.01 s until isCompleted holds.</summary>
        /// <remarks>A frame makes the engine's context the thread's own; the runner's is put back, so the runner's wait for work the
        /// test posted to it after the last frame is not itself posted to a loop that no longer runs.</remarks>
        private static void RunFramesUntil(Func<bool> isCompleted)
        {
            var context = SynchronizationContext.Current;
            for (int i = 0; i < 1000 && !isCompleted(); i++)
            {
                Engine.Tick(0.01f);
                Thread.Sleep(2);
            }
            SynchronizationContext.SetSynchronizationContext(context);
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(Root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
