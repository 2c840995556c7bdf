using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.UIBuilder.Popup;
using _Absorber.Core.Utility.EditorUtilities.SerializeInterface;
using _Absorber.Core.Managers.Scene;
using Absorber.Player;
using Doozy.Runtime.Signals;
using UnityEngine.SceneManagement;
using Unity.Netcode;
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
        protected UiEngineTest()
        {
            Engine.Reset();
            _root = Path.Combine(Path.GetTempPath(), "absorber-ui-" + Guid.NewGuid().ToString("N"));
            Engine.SetPaths(_root);
            // A player loads its services once: a load earlier in this process (an Absorber start, the RSS menu's) would let
            // a controller read the registry before this test's services are in.
            typeof(_Absorber.Infrastructure.Services.Provider.ServicesLoader).GetField("_loadedServices", BindingFlags.NonPublic | BindingFlags.Static)!.SetValue(null, false);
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

        /// <summary>A scene object: made inactive, given its inspector fields, then woken.</summary>
        protected static T Scene<T>(string name, Action<T> inspector = null) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var component = go.AddComponent<T>();
            inspector?.Invoke(component);
            go.SetActive(true);
            return component;
        }

        /// <summary>The session's Netcode host (one process: server and client 0).</summary>
        protected static NetworkManager StartHost()
        {
            var network = Scene<NetworkManager>("NetworkManager");
            Frames(1);
            Assert.True(network.StartHost());
            return network;
        }

        /// <summary>A network singleton of the session, spawned by the host.</summary>
        protected static T Spawned<T>() where T : NetworkBehaviour
        {
            var behaviour = Scene<T>(typeof(T).Name, b => b.gameObject.AddComponent<NetworkObject>());
            behaviour.GetComponent<NetworkObject>().Spawn();
            return behaviour;
        }

        protected static void Frames(int count = 3)
        {
            for (int i = 0; i < count; i++) Engine.Tick(0.02f);
        }

        /// <summary>Runs frames (real time passing, as the UI scheduler needs) until the condition holds or the time is up.</summary>
        protected static bool RunUntil(Func<bool> done, int milliseconds = 3000)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!done() && clock.ElapsedMilliseconds < milliseconds)
            {
                Engine.Tick(0.02f);
                Thread.Sleep(5);
            }
            return done();
        }

        protected static void Click(VisualElement element)
        {
            using var evt = ClickEvent.GetPooled();
            evt.target = element;
            element.SendEvent(evt);
        }

        protected static void Pointer<T>(VisualElement target) where T : PointerEventBase<T>, new()
        {
            using var evt = PointerEventBase<T>.GetPooled();
            evt.pointerId = 0;
            evt.target = target;
            target.SendEvent(evt);
        }

        protected static void Submit(VisualElement element)
        {
            using var evt = NavigationSubmitEvent.GetPooled();
            evt.target = element;
            element.SendEvent(evt);
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(_root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }
    }
}
