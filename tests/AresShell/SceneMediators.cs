using System.Reflection;
using CalriNia.Player.Ares;
using CalriNia.VeldeLin.Core.Mediators;

namespace Tests.AresShell
{
    /// <summary>The scene's CalnoDex mediators initialise one per frame in CalnoDex's all-services-initialised queue (then
    /// once the input handlers are): a test of one waits for its turn.</summary>
    public static class SceneMediators
    {
        static readonly FieldInfo InputHandlerProvider =
            typeof(BaseCalnoDexMediator).GetField("_InputHandlerProvider", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>Runs frames until the mediator's Initialize has run (its turn in the queue came with the input handlers ready).</summary>
        public static bool WaitUntilInitialized(this AresSession session, BaseCalnoDexMediator mediator, double maxSeconds = 20) =>
            session.TickUntil(() => InputHandlerProvider.GetValue(mediator) is CalriNia.VeldeLin.Core.Services.ICalriNiaInputHandlerProvider provider
                                    && provider.AreInputHandlersInitialized, maxSeconds);

        /// <summary>The GUI's button of that name.</summary>
        public static CalriNia.VeldeLin.Definitions.UserInterface.CalriNiaAction Button(this UnityEngine.GameObject gui, string name) =>
            System.Linq.Enumerable.Single(gui.GetComponentsInChildren<CalriNia.VeldeLin.Definitions.UserInterface.CalriNiaAction>(true), a => a.name == name);

        /// <summary>Clicks a GUI button (its MRTK interactable) inside a frame, as input arrives in the app: what the click
        /// destroys goes at the end of that frame.</summary>
        public static void Click(this AresSession session, UnityEngine.Component button) =>
            session.InFrame(() => button.GetComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>().TriggerOnClick());

        /// <summary>Runs the user's steps; a second of frames after them, the log holds no exception from them.</summary>
        public static void WithoutExceptions(this AresSession session, System.Action steps)
        {
            var exceptions = new System.Collections.Concurrent.ConcurrentQueue<string>();
            void OnLog(string condition, string stackTrace, UnityEngine.LogType type)
            {
                if (type == UnityEngine.LogType.Exception) exceptions.Enqueue(condition + "\n" + stackTrace);
            }
            UnityEngine.Application.logMessageReceivedThreaded += OnLog;
            try
            {
                steps();
                session.TickUntil(() => false, 1);
            }
            finally
            {
                UnityEngine.Application.logMessageReceivedThreaded -= OnLog;
            }
            Xunit.Assert.Empty(exceptions);
        }

        /// <summary>Runs a user's action (a click, an answer) inside the next frame, as input reaches the app.</summary>
        public static void InFrame(this AresSession session, System.Action action)
        {
            UnityEngine.Engine.MainThreadContext.Post(_ => action(), null);
            session.Tick();
        }
    }
}
