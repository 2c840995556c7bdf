using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Doozy.Runtime.Signals;
using UnityEngine;
using UnityEngine.UIElements;
using Xunit;

namespace Tests.AbsorberUI
{
    // The engine stand-in, its panels and the Doozy streams are process-wide: these tests run one at a time.
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class UiEngineCollection
    {
        public const string Name = "Absorber UI on the engine";
    }

    public abstract class UiEngineTest : IDisposable
    {
        private readonly string _root;
        private readonly List<(SignalStream stream, Action<Signal> handler)> _listeners = new();

        /// <summary>Every signal seen on the streams a test listens to: stream name and value (null when none).</summary>
        protected readonly List<(string stream, object value)> Signals = new();

        protected UiEngineTest()
        {
            Engine.Reset();
            _root = Path.Combine(Path.GetTempPath(), "absorber-ui-" + Guid.NewGuid().ToString("N"));
            Engine.SetPaths(_root);
        }

        /// <summary>Sets a serialized field, as the scene or asset would.</summary>
        protected static void SetField(object target, string name, object value)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field == null) continue;
                field.SetValue(target, value);
                return;
            }
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>A UIDocument on its own panel, as the scene holds it; its root is on the panel.</summary>
        protected static UIDocument NewDocument()
        {
            var go = new GameObject("UI");
            var document = go.AddComponent<UIDocument>();
            document.panelSettings = ScriptableObject.CreateInstance<PanelSettings>();
            return document;
        }

        protected void Listen(Enum streamId)
        {
            var stream = SignalsService.GetStream(streamId);
            Action<Signal> handler = s => Signals.Add((streamId.ToString(), s.hasValue ? s.valueAsObject : null));
            stream.OnSignal += handler;
            _listeners.Add((stream, handler));
        }

        protected static void Click(VisualElement element)
        {
            using var evt = ClickEvent.GetPooled();
            evt.target = element;
            element.SendEvent(evt);
        }

        protected static void Submit(VisualElement element)
        {
            using var evt = NavigationSubmitEvent.GetPooled();
            evt.target = element;
            element.SendEvent(evt);
        }

        public virtual void Dispose()
        {
            foreach (var (stream, handler) in _listeners) stream.OnSignal -= handler;
            Engine.Reset();
            try { Directory.Delete(_root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
