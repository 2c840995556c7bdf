using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalriNia.ARES.Systems.Import.CADImport.Progress;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.Tools.ScrewDriver;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.GUI;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using CalriNia.Assembly.Utilities;
using CalriNia.Services.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using Tests.AresShell;
using Tests.CalriNiaServices;
using UnityEngine;
using Xunit;

namespace Tests.CalriNiaAssembly
{
    /// <summary>
    /// The ARES app's Assembly Extension (the prefab 035 SceneMonoInstaller instantiates) given an assembly imported as a user
    /// imports a model: a glTF file of its parts (ImportedModel: loaded through the app's load path, confirmed on its loading
    /// cube). An assembly asset bundle holds the Assembly Extension's components on its nodes, which a glTF file cannot, and the
    /// engine stand-in reads no bundle: as the import completes, the tests put those components on the imported nodes (the root's
    /// AssemblyRoot, the parts' by the builders below) before 004's AssemblyImporter takes the model in its next frame.
    /// </summary>
    internal static class AssemblyExtensionScene
    {
        /// <summary>The imported nodes the builders have given their components.</summary>
        static readonly HashSet<Transform> s_built = new HashSet<Transform>();

        /// <summary>Imports the assembly (its name with its version tag) of the nodes ("a/b": b a child of a; each a 10 cm cube),
        /// builds the bundle's components on them (bundle, on the imported root) and runs frames until AppManager has made it the
        /// current assembly.</summary>
        public static AssemblyImportData Import(AresAppFixture app, string name, string[] nodes, Action<GameObject> bundle)
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(Engine.MainThreadContext);
            // AppManager makes the new assembly the current one and starts a mode (the default for the first, else the one before).
            var modeSet = false;
            EventHandler<AppMode> onSwitched = (_, mode) => modeSet |= mode >= 0;
            AppManager.AppModeSwitched += onSwitched;
            try
            {
                var model = Tests.Ares.ImportedModel.Import(app, name, Gltf(nodes), completed =>
                {
                    var root = completed.Roots[^1].gameObject;
                    // The bundle's nodes on their own layer (the app's import layer is the app's while it imports them).
                    foreach (var node in root.GetComponentsInChildren<Transform>(true)) node.gameObject.layer = 0;
                    // The bundle's serialized AssemblyRoot holds its QR pose handler, without a saved transformation pose.
                    var assemblyRoot = root.AddComponent<AssemblyRoot>();
                    typeof(AssemblyRoot).GetField("<TransformationPoseHandler>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)
                        .SetValue(assemblyRoot, new QrTransformationPoseHandler(root.transform, default));
                    s_built.Clear();
                    bundle(root);
                });
                int importId = model.LocalModelData.ImportID;
                app.Session.TickUntil(() => AppManager.CurrentAssemblyData?.ImportId == importId && modeSet, 10);
                app.Session.Tick(5);
            }
            finally
            {
                AppManager.AppModeSwitched -= onSwitched;
            }
            return AppManager.CurrentAssemblyData;
        }

        /// <summary>An assembly of plain attachable parts.</summary>
        public static AssemblyImportData Import(AresAppFixture app, string name, params string[] parts) =>
            Import(app, name, parts, root => { foreach (var part in parts) Node(part, root).AddComponent<Attachable>(); });

        /// <summary>The glTF file of the nodes, each with one 10 cm cube mesh.</summary>
        static string Gltf(string[] nodes)
        {
            float h = 0.05f;
            var positions = new[] { -h, -h, -h, h, -h, -h, h, h, -h, -h, h, -h, -h, -h, h, h, -h, h, h, h, h, -h, h, h };
            var indices = new ushort[] { 0, 1, 2, 0, 2, 3, 4, 6, 5, 4, 7, 6, 0, 5, 1, 0, 4, 5, 3, 6, 7, 3, 2, 6, 0, 7, 4, 0, 3, 7, 1, 6, 2, 1, 5, 6 };
            var bytes = new byte[96 + 72];
            Buffer.BlockCopy(positions, 0, bytes, 0, 96);
            Buffer.BlockCopy(indices, 0, bytes, 96, 72);
            string Children(string parent) => string.Join(", ", Enumerable.Range(0, nodes.Length)
                .Where(i => nodes[i].Contains('/') ? nodes[i][..nodes[i].LastIndexOf('/')] == parent : parent == null));
            var nodesJson = nodes.Select(n => $@"{{ ""name"": ""{n[(n.LastIndexOf('/') + 1)..]}"", ""mesh"": 0, ""children"": [ {Children(n)} ] }}");
            return $@"{{ ""asset"": {{ ""version"": ""2.0"" }}, ""scene"": 0, ""scenes"": [ {{ ""nodes"": [ {Children(null)} ] }} ],
  ""nodes"": [ {string.Join(", ", nodesJson)} ],
  ""meshes"": [ {{ ""primitives"": [ {{ ""attributes"": {{ ""POSITION"": 0 }}, ""indices"": 1 }} ] }} ],
  ""buffers"": [ {{ ""byteLength"": 168, ""uri"": ""data:application/octet-stream;base64,{Convert.ToBase64String(bytes)}"" }} ],
  ""bufferViews"": [ {{ ""buffer"": 0, ""byteOffset"": 0, ""byteLength"": 96 }}, {{ ""buffer"": 0, ""byteOffset"": 96, ""byteLength"": 72 }} ],
  ""accessors"": [ {{ ""bufferView"": 0, ""componentType"": 5126, ""count"": 8, ""type"": ""VEC3"", ""min"": [ -{h}, -{h}, -{h} ], ""max"": [ {h}, {h}, {h} ] }},
                   {{ ""bufferView"": 1, ""componentType"": 5123, ""count"": 36, ""type"": ""SCALAR"" }} ] }}";
        }

        /// <summary>A part attached by touch (VirtualAttachable), made from its target in the model (the counterpart, its original
        /// instance), each with its mesh and material.</summary>
        public static VirtualAttachable VirtualPart(GameObject model, string name)
        {
            var target = Node(name + "_Target", model);
            Identified(target.AddComponent<VirtualAttachableCounterPart>());
            var part = Identified(Node(name, model).AddComponent<VirtualAttachable>());
            typeof(Attachable).GetField("<OriginalInstance>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(part, target);
            return part;
        }

        /// <summary>A grabbable part that snaps onto its target (RigidPart, its counterpart the target of the same name), each a
        /// 10 cm cube with its mesh and material, the part with the mesh collider a hand grabs it by.</summary>
        public static RigidPart RigidPart(GameObject model, string name, Vector3 position, Vector3 targetPosition)
        {
            var target = Node(name, model);
            target.transform.localPosition = targetPosition;
            Identified(target.AddComponent<RigidCounterPart>());
            var partObject = Node(name, model);
            partObject.transform.localPosition = position;
            partObject.AddComponent<MeshCollider>();
            partObject.AddComponent<CustomGrabber>();
            var part = Identified(partObject.AddComponent<RigidPart>());
            typeof(Attachable).GetField("<OriginalInstance>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(part, target);
            return part;
        }

        /// <summary>A screw box with a screw of the group, whose hole (its counterpart) is at the position; and a screw driver whose
        /// tip (a trigger box on a kinematic body, 20 cm in front of its grip) takes up screws and drives them.</summary>
        public static (Screw screw, ScrewDriver driver) ScrewSet(GameObject model, string group, Vector3 boxPosition, Vector3 holePosition, Vector3 driverPosition)
        {
            var hole = Node("Screw_" + group, model);
            hole.transform.localPosition = holePosition;
            hole.AddComponent<BoxCollider>();
            Identified(hole.AddComponent<ScrewCounterPart>()).GroupID = group;
            var box = Node("ScrewBox_" + group, model);
            box.transform.localPosition = boxPosition;
            var screwObject = Node("Screw_" + group, box);
            screwObject.AddComponent<MeshCollider>();
            screwObject.AddComponent<CustomGrabber>();
            var screw = Identified(screwObject.AddComponent<Screw>());
            screw.GroupID = group;
            typeof(Attachable).GetField("<OriginalInstance>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screw, hole);
            // The box (which gives its screws their box as it is enabled) with its list of screws.
            var screwBox = Identified(box.AddComponent<ScrewBox>());
            typeof(ScrewBox).GetField("_screws", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screwBox, new List<Screw> { screw });

            var driverObject = Node("ScrewDriver", model);
            driverObject.transform.localPosition = driverPosition;
            driverObject.AddComponent<MeshCollider>();
            driverObject.AddComponent<CustomGrabber>();
            var tip = new GameObject("Tip");
            tip.transform.SetParent(driverObject.transform, false);
            tip.transform.localPosition = new Vector3(0, 0, 0.2f);
            var tipCollider = new GameObject("TipCollider");
            tipCollider.transform.SetParent(tip.transform, false);
            tipCollider.AddComponent<BoxCollider>().isTrigger = true;
            tipCollider.GetComponent<BoxCollider>().size = Vector3.one * 0.02f;
            tipCollider.AddComponent<Rigidbody>().isKinematic = true;
            tipCollider.AddComponent<ScrewDriverTipCollider>();
            var driver = driverObject.AddComponent<ScrewDriver>();
            typeof(CalriNia.Assembly.Tools.ToolBase).GetField("_customGrabber", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(driver, driverObject.GetComponent<CustomGrabber>());
            return (screw, driver);
        }

        /// <summary>The hand (shown, open) takes up the screw driver, touches the boxed screw with the driver's tip (it takes the screw
        /// up) and holds the tip on the screw's hole until the driver has turned the screw in (trigger contacts of the tip).</summary>
        public static void ScrewIn(AresAppFixture app, SimulatedHand hand, Screw screw, ScrewDriver driver)
        {
            hand.MoveTo(driver.transform.position);
            app.Session.Tick(3);
            hand.Pinch();
            Assert.True(app.Session.TickUntil(() => driver.GetComponent<CustomGrabber>().IsBeingGrabbed, 5));
            var takenUp = false;
            driver.OnScrewAttached += () => takenUp = true;
            var tipOffset = driver.transform.Find("Tip").position - driver.transform.position;
            hand.MoveTo(screw.transform.position - tipOffset);
            Assert.True(app.Session.TickUntil(() => takenUp, 5));
            hand.MoveTo(screw.OriginalInstance.transform.position - tipOffset);
            Assert.True(app.Session.TickUntil(() => screw.IsAttached, 10));
        }

        /// <summary>A kinematic part (a lid) with two states: where it is (closed) and moved by the offset (open).</summary>
        public static KinematicObject KinematicPart(GameObject model, string name, Guid id, Vector3 openOffset)
        {
            var part = Node(name, model);
            var kinematic = part.AddComponent<KinematicObject>();
            part.transform.localPosition += openOffset;
            kinematic.SavePose();
            part.transform.localPosition -= openOffset;
            return Identified(kinematic, id);
        }

        /// <summary>The unique id the bundle's serialized data gives the part, read back as the engine loads it.</summary>
        static T Identified<T>(T part, Guid? id = null) where T : IdentifiableBehaviour
        {
            typeof(IdentifiableBehaviour).GetField("_serializedGuid", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(part, (id ?? Guid.NewGuid()).ToByteArray());
            part.OnAfterDeserialize();
            return part;
        }

        /// <summary>The next imported node of that name under the parent that no builder has taken yet, with the bundle's material.</summary>
        static GameObject Node(string name, GameObject parent)
        {
            var node = parent.GetComponentsInChildren<Transform>(true).First(t => t.name == name && t != parent.transform && s_built.Add(t));
            node.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            return node.gameObject;
        }

        /// <summary>The ARES scene's HUD (035 HudNotification with its toast), which AppManager's toasts are shown on.</summary>
        public static ToastMessageWorldspace SceneHudToast() => UnityEngine.Object.FindObjectOfType<HudNotification>().ToastMessageWorldspace;

        /// <summary>The assembly sequence folder (XML trainings, CSV part lists) as the app reads and writes it.</summary>
        public static string SequenceFolder(AssemblyFileIOUtilities.SequenceFileExtension extension) =>
            AssemblyFileIOUtilities.GetSequenceDirectoryPath(extension).FullSystemPath;

        /// <summary>A binding of the Assembly Extension prefab's own container (its GameObjectContext, which AssemblyExtensionInstaller fills).</summary>
        public static T Resolve<T>() =>
            UnityEngine.Object.FindObjectOfType<AppManager>().GetComponent<Zenject.GameObjectContext>().Container.Resolve<T>();

        /// <summary>Authors a training as an admin does: imports an assembly of virtual parts, switches to Admin, touches the parts
        /// in the given order (a touch attaches one) and exports the sequence from the hand menu (AppManager.Export), which writes
        /// the training XML and the CSV part list.</summary>
        public static AssemblyImportData AuthorTraining(AresAppFixture app, string assembly, params string[] touchOrder) =>
            AuthorTraining(app, assembly, touchOrder, touchOrder);

        /// <param name="parts">The assembly's parts, of which the admin touches those in touchOrder.</param>
        public static AssemblyImportData AuthorTraining(AresAppFixture app, string assembly, string[] parts, string[] touchOrder)
        {
            var attachables = new Dictionary<string, VirtualAttachable>();
            var data = Import(app, assembly + " [v2024.0.0.0]", parts.SelectMany(part => new[] { part + "_Target", part }).ToArray(),
                root => { foreach (var part in parts) attachables[part] = VirtualPart(root, part); });
            SwitchMode(app, AppMode.Admin);
            foreach (var part in touchOrder)
            {
                attachables[part].GetComponent<CustomGrabber>().TryingToManipulateStarted.Invoke(null);
                app.Session.Tick(2);
            }
            app.Session.TickUntil(() => data.AttachmentManager.Unattached.Count == parts.Length - touchOrder.Length, 5);
            AppManager.Instance.Export();
            app.Session.Tick(5);
            return data;
        }

        /// <summary>Opens the time-marker UI of the work-instructions panel: its sub-panel view model lists the parts of the current
        /// assembly's newest training.</summary>
        public static AssemblyTimeMarkerSubPanelViewModel OpenTimeMarkers(AresAppFixture app)
        {
            var markers = Resolve<AssemblyTimeMarkerSubPanelViewModel>();
            Resolve<WorkInstructionsPanelViewModel>().IsTimeMarkerUiActive = true;
            app.Session.TickUntil(() => markers.ValidTimeMarkerTargets.Count > 0, 5);
            return markers;
        }

        /// <summary>Opens the assembly menu as a user does (the palm-up hand menu's assembly button); returns its panel.</summary>
        public static AssemblyMenuGuiPanel OpenMenu(AresAppFixture app)
        {
            var handMenu = app.Session.Container.Resolve<CalriNia.ARES.Systems.HandMenu.HandMenubarMediator>();
            Assert.True(app.Session.TickUntil(() => handMenu.IsInitialized, 10));
            var button = UnityEngine.Object.FindObjectsOfType<PressableButtonBinder>(true).Single(b => b.name == "OpenAssemblyMenu").gameObject;
            handMenu.SetCurrentHandedness(Microsoft.MixedReality.Toolkit.Utilities.Handedness.Right);
            app.Session.InFrame(handMenu.OpenGUI);
            Assert.True(app.Session.TickUntil(() => button.activeInHierarchy, 5));
            app.Session.Click(button.transform);
            app.Session.Tick(2);
            return UnityEngine.Object.FindObjectOfType<AssemblyMenuGuiPanel>();
        }

        /// <summary>Closes the assembly menu and the hand menu.</summary>
        public static void CloseMenu(AresAppFixture app)
        {
            app.Session.InFrame(Resolve<AssemblyExtensionPanelGuiMediator>().CloseGUI);
            app.Session.InFrame(app.Session.Container.Resolve<CalriNia.ARES.Systems.HandMenu.HandMenubarMediator>().CloseGUI);
        }

        /// <summary>Presses the menu's mode tab (0 Admin, 1 time markers, 2 Training).</summary>
        public static void Tab(AresAppFixture app, AssemblyMenuGuiPanel menu, int index)
        {
            var tabs = (Transform)typeof(CalriNia.ARES.Systems.Hierarchy.TabHeaderHandler).GetField("_tabSpawnTransform", BindingFlags.Instance | BindingFlags.NonPublic)
                .GetValue(menu.GetComponentInChildren<CalriNia.ARES.Systems.Hierarchy.TabHeaderHandler>(true));
            app.Session.Click(tabs.GetChild(index).GetComponent<CalriNia.ARES.Systems.Hierarchy.CanvasHeaderTab>().CalriNiaAction);
            app.Session.Tick(3);
        }

        /// <summary>Presses the menu's button of the view model's command (shown in the current mode) once it is enabled.</summary>
        public static void Press(AresAppFixture app, AssemblyMenuGuiPanel menu, string command)
        {
            var button = menu.GetComponentsInChildren<PressableButtonBinder>().Single(b => b.name == command);
            // The binder enables its button while its command can run (from the frame after it was shown).
            Assert.True(app.Session.TickUntil(() => button.GetComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>().IsEnabled, 5), command);
            app.Session.Click(button);
            app.Session.Tick(2);
        }

        /// <summary>Switches the app mode as the work-instructions panel's mode toggles do (its view model).</summary>
        public static void SwitchMode(AresAppFixture app, AppMode mode)
        {
            var panel = Resolve<WorkInstructionsPanelViewModel>();
            if (mode == AppMode.Admin) panel.IsAdminMode = true;
            else panel.IsTrainingMode = true;
            app.Session.Tick(5);
        }
    }
}
