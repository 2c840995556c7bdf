using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Loader;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.MultiUser.SessionHandler;
using CalriNia.ARES.Systems.ObjectInteraction;
using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Utilities.Enums;
using Cysharp.Threading.Tasks;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests.Ares
{
    /// <summary>
    /// What the host of a local session draws, measures and shares reaches the guest: the host (this app) with a model loaded draws an
    /// annotation, hosts a session from the session window's local tab, and a second ARES app joins it by the host's address (as its QR
    /// code gives it); the guest asks the host's annotation mediator for what it has, and the annotation drawn next and a measurement
    /// follow as the host makes them, as does a cross-section plane's clipping side that the host switches and undoes; streamed by an AR
    /// head-set, the host realigns its app world and the guest (of another device kind) takes its height (both here, since a guest's quit
    /// leaves no runtime broker for a second guest to start with). The host shares its model from its hierarchy window's row and the
    /// guest, which receives shared files automatically, gets its entry; in demo mode (the licence is refused) it refuses a model that is
    /// not a demo file: it tells its user and imports nothing (receiving the model and its moves is past the licence gate). The
    /// synchronised mediators find each other by the network identities the scene gives their objects (the same on every peer). Neither
    /// peer logs another error.
    /// </summary>
    [Collection(SessionWindowCollection.Name)]
    public class SessionContentSyncTests
    {
        private readonly AresAppFixture _app;
        public SessionContentSyncTests(AresAppFixture app) => _app = app;

        [Fact]
        public void AnnotationsDrawnBeforeAndAfterTheGuestJoinedAMeasurementTheRealignedHeightAndASharedModelsEntryReachTheGuest()
        {
            Assert.True(_app.AllServicesInitialized);
            var model = ImportedModel.Pump(_app);
            var multiUser = (MultiUserService)CalnoDex.GetService<ICalriNiaMultiUserService>();
            var annotations = _app.Session.Container.Resolve<AnnotationManager>();
            var measurements = _app.Session.SceneComponent<MeasurementManager>();
            var errors = new List<string>();
            Application.LogCallback log = (text, _, type) => { if ((type == LogType.Error || type == LogType.Exception) && !Abandoned(text)) lock (errors) errors.Add(text); };
            Action<SessionJoinRequest> accept = request => request.Accept().Forget();
            Application.logMessageReceived += log;
            SecondAresApp guest = null;
            var hand = new RightHand(_app);
            var loader = (CalriNia.Isar.IsarXRLoader)UnityEngine.XR.Management.XRGeneralSettings.Instance.Manager.activeLoader;
            var realignment = _app.Session.Container.Resolve<CalriNia.ARES.Systems.AppWorldManager.RealignmentMediator>();
            var realignQuestion = (CalriNia.ARES.Systems.Notifications.ARESCancelConfirmationNotificationContainer)realignment.GetType()
                .GetField("_setAppWorldCancelConfirmationContainer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(realignment);
            var world = CalnoDex.AppWorldService.AppWorldTransform;
            var start = (world.position, world.rotation);
            try
            {
                Draw(hand, annotations, new Vector3(0, 1, 1), new Vector3(0.1f, 1.1f, 1));

                HandMenuBar.Press(_app, "meetingMenuAction_RightHand");
                var local = Object.FindObjectOfType<SessionWindowPanel>().Body.GetComponentInChildren<LocalSessionPanel>();
                _app.Session.Click(local.gameObject.Button("_createSessionAction"));
                Assert.True(_app.Session.TickUntil(() => multiUser.Role == MultiUserRole.Host, 10));
                multiUser.ReceivedJoinSessionRequest += accept;

                guest = new SecondAresApp(_app.VersionServer.Url);
                Assert.True(guest.Started);
                var sessionWindow = guest.Find("CalriNia.ARES.Systems.MultiUser.SessionHandler.SessionWindowHandler");
                var guestService = SecondAresApp.Get(sessionWindow, "MultiUserService");
                guest.InFrame(() => SecondAresApp.Call(guestService, "ChangeMode", guest.EnumValue("CalriNia.Services.MultiUser.MultiUserMode", "Local")));
                // Two apps on one machine: the guest's user gives it a connection port of its own in its multi-user settings (the service
                // takes the port from them whenever they are applied).
                var guestSettings = SecondAresApp.Get(guestService, "SettingsProvider");
                guest.InFrame(() => guestSettings.GetType().GetMethod("TrySetValueToSettings").MakeGenericMethod(typeof(int))
                    .Invoke(guestSettings, new object[] { "MultiUser", "ConnectionPort", FreePort(), true }));
                guest.Tick();
                int joined = guest.Log.Length;
                guest.InFrame(() =>
                {
                    SecondAresApp.Call(sessionWindow, "AddIpAddress", guest.New("CalriNia.Services.MultiUser.SerializedIpAddress", "127.0.0.1", multiUser.LocalServerPort));
                    SecondAresApp.Call(sessionWindow, "ConnectWithPendingIpAddresses");
                });
                var guestAnnotations = guest.Resolve("CalriNia.ARES.Systems.ObjectInteraction.Annotation.AnnotationManager");
                var guestMeasurements = guest.Find("CalriNia.ARES.Systems.ContentCreation.Measurement.MeasurementManager");
                IEnumerable<string> Ids(object manager) =>
                    ((System.Collections.IEnumerable)SecondAresApp.Get(manager, "AllAnnotationObjects")).Cast<object>().Select(a => (string)SecondAresApp.Get(a, "Id")).OrderBy(id => id);
                Assert.True(Pump(guest, () => Ids(guestAnnotations).SequenceEqual(Ids(annotations))), "the annotation drawn before the guest joined");

                Draw(hand, annotations, new Vector3(0.2f, 1, 1), new Vector3(0.3f, 1.1f, 1));
                Assert.Equal(2, annotations.AllAnnotationObjects.Count);
                Assert.True(Pump(guest, () => Ids(guestAnnotations).SequenceEqual(Ids(annotations))), "the annotation drawn after the guest joined");

                HandMenuBar.OpenTool(_app, ContentCreationMode.Measurement);
                HandMenuBar.Choose(_app, Object.FindObjectOfType<MeasurementPanelGUIElement>().HandTypeDropdown, "Right");
                foreach (var part in new[] { "Housing", "Cover" })
                {
                    var at = model.Part(part).ModelNode.GetComponent<Renderer>().bounds.center;
                    hand.PointAt(at, () => Vector3.Distance(measurements.CursorObject.transform.position, at + new Vector3(0, 0, 0.15f)) < 1e-3f);
                    hand.Tap();
                }
                var measured = Assert.Single(measurements.Measurements.MeasurementObjects).Measurement;
                HandMenuBar.CloseTools(_app);
                System.Collections.IList Received() => (System.Collections.IList)SecondAresApp.Get(guestMeasurements, "Measurements")?.GetType()
                    .GetProperty("MeasurementObjects").GetValue(SecondAresApp.Get(guestMeasurements, "Measurements"));
                Assert.True(Pump(guest, () => Received()?.Count == 1), "the measurement");
                var received = SecondAresApp.Get(Received()[0], "Measurement");
                Assert.Equal(measured.Id, (Guid)SecondAresApp.Get(received, "Id"));
                Assert.Equal(measured.Length, (float)SecondAresApp.Get(received, "Length"), 4);

                // The host pulls the cross-section plane onto its model, switches its clipping side and undoes that: the guest's plane
                // follows both.
                var plane = HandMenuBar.OpenTool(_app, ContentCreationMode.Visualization).GetComponentsInChildren<CrossSectionWidget>().Single(widget => widget.WidgetType == CrossSectionType.Plane);
                var guestPlane = ((System.Collections.IDictionary)SecondAresApp.Get(guest.Find("CalriNia.ARES.Systems.ObjectInteraction.CrossSection.CrossSectionWidgetMediator"),
                    "WidgetToolNetworkContainers"))[guest.EnumValue("CalriNia.ARES.Systems.ObjectInteraction.CrossSection.CrossSectionType", "Plane")];
                string GuestSide() => SecondAresApp.Get(guestPlane, "ClippingSide").ToString();
                hand.Drag(plane.gameObject, model.Part("Cover").ModelNode.GetComponent<Renderer>().bounds.center - plane.transform.position);
                Assert.True(Pump(guest, () => (bool)SecondAresApp.Get(guestPlane, "IsActive")), "the guest's plane");
                _app.Session.Click(Object.FindObjectOfType<CrossSectionPanelGUIElement>().transform.Find("PlaneGroup Clipping Side"));
                Assert.True(Pump(guest, () => GuestSide() == "Outside"), GuestSide());
                HandMenuBar.Press(_app, "interactionMenuAction_RightHand");
                _app.Session.Click(Object.FindObjectOfType<ObjectInteractionPanel>().gameObject.Button("UndoButton"));
                Assert.Equal(ClippingSide.Inside, _app.Session.SceneComponent<CrossSectionWidgetMediator>().WidgetToolNetworkContainers[CrossSectionType.Plane].ClippingSide);
                Assert.True(Pump(guest, () => GuestSide() == "Inside"), GuestSide());
                HandMenuBar.CloseTools(_app);

                // An AR head-set then streams the host, and the host realigns its app world 0.5 m higher: the guest (not AR) puts its own
                // that high above its head.
                loader.AcceptRemoteClient("HoloLens 2", new CalriNia.Isar.Native.IsarConnectionInfo { remoteDeviceType = CalriNia.Isar.Native.IsarDeviceType.AR });
                Assert.True(_app.Session.TickUntil(() => CalnoDex.AppWorldService.CurrentDeviceType == CalriNia.Isar.Native.IsarDeviceType.AR, 10));
                _app.Session.InFrame(Object.FindObjectOfType<CalriNia.ARES.Systems.AppWorldManager.AppWorldManager>().StartRealignWorldOrigin);
                var indicator = CalnoDex.AppWorldService.AppWorld.Indicator.transform;
                indicator.SetPositionAndRotation(start.position + new Vector3(0f, 0.5f, 2f), start.rotation);
                _app.Session.InFrame(indicator.GetComponent<CalriNia.ARES.Systems.AppWorldManager.AppWorldIndicator>().ConfirmAlignment);
                _app.Session.InFrame(realignQuestion.ButtonContainer[0].NotificationCallbackAction);
                var guestWorld = SecondAresApp.Get(guestMeasurements.GetType().Assembly.GetType("CalriNia.VeldeLin.Core.Application.CalnoDex").GetProperty("AppWorldService").GetValue(null), "AppWorldTransform");
                var guestHead = SecondAresApp.Get(guestWorld.GetType().Assembly.GetType("UnityEngine.Camera").GetProperty("main").GetValue(null), "transform");
                float Height(object transform) => (float)SecondAresApp.Get(SecondAresApp.Get(transform, "position"), "y");
                Assert.True(Pump(guest, () => Math.Abs(Height(guestWorld) - (Height(guestHead) + start.position.y + 0.5f)) < 1e-4f), "the realigned height");

                // The guest's user receives shared files automatically (what its session settings' toggle sets); the host shares its model
                // from its row in the hierarchy window. In demo mode the guest refuses it (not a demo file): a notice, and no copy.
                var guestView = guest.Find("CalriNia.ARES.Systems.SceneManagement.SceneViewManager");
                var notices = new List<object>();
                var guestNotices = guestView.GetType().Assembly.GetType("CalriNia.VeldeLin.Core.Application.CalnoDex").GetProperty("NotificationService").GetValue(null);
                var requested = guestNotices.GetType().GetEvent("NotificationRequested");
                requested.AddEventHandler(guestNotices, Delegate.CreateDelegate(requested.EventHandlerType, notices, typeof(List<object>).GetMethod("Add")));
                guest.InFrame(() => SecondAresApp.Call(guest.Resolve("CalriNia.Services.MultiUser.MultiUserModel"), "set_IsAutoReceiveFilesEnabled", true));
                HandMenuBar.Press(_app, "hierarchyMenuAction_RightHand");
                var window = Object.FindObjectOfType<SpaceManagerGuiElement>().gameObject;
                _app.Session.Click(window.GetComponentsInChildren<ElementObjectBehaviour>().Single(r => (r.Value as HierarchyTreeElement)?.ModelNode == model.LocalModelData.Roots[0]).ShareObjectAction);
                _app.Session.Click(window.Button("Close"));
                var guestScene = guest.Find("CalriNia.ARES.Systems.SceneManagement.SceneManagementMediator");
                object remote = null;
                Assert.True(Pump(guest, () => (remote = ((System.Collections.IEnumerable)SecondAresApp.Call(guestScene, "GetRemoteSceneFiles")).Cast<object>().FirstOrDefault()) != null), "the shared model's entry");
                var denied = guestView.GetType().GetField("_deniedRemoteDemoFilesNotification", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(guestView);
                Assert.True(Pump(guest, () => notices.Contains(denied)), "the guest's notice of the refused model");
                _app.Session.TickUntil(() => { guest.Tick(); return false; }, 1);
                Assert.False((bool)SecondAresApp.Get(remote, "HasLocalData"));

                lock (errors) Assert.Empty(errors);
                Assert.Equal(new[] { "[Error] Denied to receive at least one non-Demo model file since this instance is in Demo Mode.." },
                    guest.Log.Substring(joined).Split('\n').Where(line => (line.StartsWith("[Error]") || line.StartsWith("[Exception]")) && !Abandoned(line)));
            }
            finally
            {
                hand.Dispose();
                multiUser.ReceivedJoinSessionRequest -= accept;
                guest?.Dispose();
                Application.logMessageReceived -= log;
                // The host closes the session from the session window's users tab.
                if (multiUser.IsInSession)
                {
                    HandMenuBar.Press(_app, "meetingMenuAction_RightHand");
                    HandMenuBar.CloseSession(_app, multiUser);
                }
                _app.Session.Container.Resolve<CalriNia.ARES.Systems.HandMenu.HandMenubarMediator>().CloseGUI();
                _app.Session.InFrame(() => annotations.RemoveAllAnnotationsAsync());
                _app.Session.InFrame(() => _app.Session.SceneComponent<CrossSectionWidgetMediator>().ClearAllActiveWidgets());
                var removal = measurements.RemoveAllMeasurementsAsync().AsTask();
                _app.Session.TickUntil(() => removal.IsCompleted, 5);
                loader.AcceptRemoteClient("HoloLens 2", new CalriNia.Isar.Native.IsarConnectionInfo());
                _app.Session.TickUntil(() => CalnoDex.AppWorldService.CurrentDeviceType == CalriNia.Isar.Native.IsarDeviceType.None, 10);
                world.SetPositionAndRotation(start.position, start.rotation);
            }
        }

        /// <summary>Draws a line on the tools window's annotation tab: its mode, then an air tap at each end.</summary>
        private void Draw(RightHand hand, AnnotationManager manager, Vector3 from, Vector3 to)
        {
            HandMenuBar.OpenTool(_app, ContentCreationMode.Annotation);
            var panel = Object.FindObjectOfType<AnnotationPanel>();
            HandMenuBar.Choose(_app, panel.HandTypeDropdown, "Right");
            _app.Session.Click(panel.transform.Find("AnnotationViewModel/LineDrawMode"));
            foreach (var point in new[] { from, to })
            {
                hand.PointAt(point, () => Vector3.Distance(manager.CursorTransform.position, point + new Vector3(0, 0, 0.15f)) < 1e-3f);
                hand.Tap();
            }
            HandMenuBar.CloseTools(_app);
        }

        /// <summary>The player's report of a task that failed unobserved: .NET raises it for the process when the task is collected, so
        /// both apps here report it, whichever app's task it was (a socket receive the session search leaves as it closes, say).</summary>
        internal static bool Abandoned(string log) => log.Contains("ARES: a background task failed: ");

        /// <summary>Runs both apps' frames until the condition holds.</summary>
        private bool Pump(SecondAresApp guest, Func<bool> condition) => _app.Session.TickUntil(() =>
        {
            guest.Tick();
            return condition();
        }, 15);

        private static int FreePort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>A second ARES app in this process (another user's): the player's start and the app's scripts loaded anew in an
    /// AssemblyLoadContext of their own, so it has its own engine, CalnoDex and scene (those are one per loaded assembly). The test's
    /// thread drives its frames between the first app's; each app works under its own main-thread context.</summary>
    public sealed class SecondAresApp : IDisposable
    {
        private sealed class Context : AssemblyLoadContext
        {
            public Context() : base("second ARES app") { }

            protected override Assembly Load(AssemblyName name)
            {
                // The test run's own assemblies stay shared; the app's (scripts, stand-ins, player, libraries) are loaded again.
                var path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
                if (name.Name.StartsWith("xunit") || name.Name.StartsWith("Microsoft.TestPlatform") || name.Name.StartsWith("Microsoft.VisualStudio")
                    || name.Name == "Tests" || !File.Exists(path)) return null;
                return LoadFromAssemblyPath(path);
            }
        }

        private readonly Context _context = new Context();
        private readonly Type _engine;
        private readonly Type _object;
        private readonly Assembly _scripts;
        public object Session { get; }
        public string Root { get; }
        public bool Started { get; }

        public SecondAresApp(string versionUrl)
        {
            Root = Path.Combine(Path.GetTempPath(), "ares-guest-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(Root);
            var player = _context.LoadFromAssemblyName(new AssemblyName("player"));
            var stubs = _context.LoadFromAssemblyName(new AssemblyName("Stubs"));
            _engine = stubs.GetType("UnityEngine.Engine", true);
            _object = stubs.GetType("UnityEngine.Object", true);
            _scripts = _context.LoadFromAssemblyName(new AssemblyName("Assembly-CSharp"));
            var options = Activator.CreateInstance(player.GetType("CalriNia.Player.Ares.AresStartOptions", true));
            // Its own folder, no launcher of its own (the first app's runs), the first app's version server.
            foreach (var (field, value) in new (string, object)[] { ("RootFolder", Root), ("Launcher", false), ("VersionUrl", versionUrl) })
                options.GetType().GetField(field).SetValue(options, value);
            // The start gives the process the app's user profile (the known folders, read once per app): the first app keeps its own.
            var profile = Environment.GetEnvironmentVariable("USERPROFILE");
            try
            {
                Session = player.GetType("CalriNia.Player.Ares.AresStart", true).GetMethod("Start").Invoke(null, new object[] { options });
                Started = (bool)Call(Session, "WaitForAllServicesInitialized", 60.0);
            }
            finally
            {
                Environment.SetEnvironmentVariable("USERPROFILE", profile);
                Environment.SetEnvironmentVariable("userprofile", profile);
                Back();
            }
        }

        /// <summary>One frame of this app; the thread is then the first app's main thread again.</summary>
        public void Tick()
        {
            _engine.GetMethod("Tick", Type.EmptyTypes).Invoke(null, null);
            Back();
        }

        private static void Back() => UnityEngine.Engine.EnsureMainThread();

        /// <summary>Runs an action of this app's user inside its next frame, as input reaches the app.</summary>
        public void InFrame(Action action)
        {
            var context = (System.Threading.SynchronizationContext)_engine.GetProperty("MainThreadContext").GetValue(null);
            context.Post(_ => action(), null);
            Tick();
        }

        private Type ScriptType(string name) => _scripts.GetType(name, true);

        /// <summary>The scene's component of the type (by its full name in this app's scripts).</summary>
        public object Find(string type) =>
            _object.GetMethod("FindObjectOfType", new[] { typeof(Type), typeof(bool) }).Invoke(null, new object[] { ScriptType(type), true });

        /// <summary>What the scene's container gives for the type.</summary>
        public object Resolve(string type) => Call(Get(Session, "Container"), "Resolve", ScriptType(type));

        /// <summary>A member (field or property) of one of this app's objects.</summary>
        public static object Get(object target, string member)
        {
            var type = target.GetType();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
            return type.GetProperty(member, flags) is PropertyInfo property ? property.GetValue(target) : type.GetField(member, flags).GetValue(target);
        }

        /// <summary>Calls a public method of one of this app's objects.</summary>
        public static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, args.Select(a => a.GetType()).ToArray()).Invoke(target, args);

        public object EnumValue(string type, string value) => System.Enum.Parse(ScriptType(type), value);

        public object New(string type, params object[] args) => Activator.CreateInstance(ScriptType(type), args);

        /// <summary>The app's player log so far.</summary>
        public string Log
        {
            get
            {
                using var reader = new StreamReader(new FileStream(Path.Combine(Root, "Persistent", "Player.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete));
                return reader.ReadToEnd();
            }
        }

        public void Dispose()
        {
            try
            {
                Call(Session, "Quit", 0);
                _engine.GetMethod("Reset").Invoke(null, null);
                _engine.GetMethod("ReleaseMainThread").Invoke(null, null);
            }
            finally
            {
                Back();
                try { Directory.Delete(Root, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
            }
        }
    }
}
