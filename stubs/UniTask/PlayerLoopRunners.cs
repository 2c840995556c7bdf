// Stand-in for UniTask's PlayerLoopHelper.Init (engine part): puts the early and late runner objects into the engine, on its main thread.
using UnityEngine;

namespace Cysharp.Threading.Tasks.Internal
{
    internal static class PlayerLoopRunners
    {
        internal static bool Exist => EarlyPlayerLoopRunner.Current != null && LatePlayerLoopRunner.Current != null;

        /// <summary>On the engine's main thread (or before any thread is bound to it): makes the runners now. Elsewhere, once the engine has run a frame: posts that to the main thread. Returns whether the engine drives (or will drive) the timings.</summary>
        internal static bool Ensure()
        {
            if (Exist) return true;
            if (Engine.IsMainThreadOrUnset)
            {
                Create();
                return true;
            }
            if (Time.frameCount > 0)
            {
                Engine.MainThreadContext.Post(_ => Create(), null);
                return true;
            }
            return false;
        }

        static void Create()
        {
            if (EarlyPlayerLoopRunner.Current == null)
            {
                var go = new GameObject("UniTask PlayerLoop (early)") { hideFlags = HideFlags.HideAndDontSave };
                Object.DontDestroyOnLoad(go);
                go.AddComponent<EarlyPlayerLoopRunner>();
            }
            if (LatePlayerLoopRunner.Current == null)
            {
                var go = new GameObject("UniTask PlayerLoop (late)") { hideFlags = HideFlags.HideAndDontSave };
                Object.DontDestroyOnLoad(go);
                go.AddComponent<LatePlayerLoopRunner>();
            }
        }
    }
}
