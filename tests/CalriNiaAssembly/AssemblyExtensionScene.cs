using System;
using System.Collections.Generic;
using System.Reflection;
using CalriNia.ARES.Systems.Import.CADImport.Progress;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.Tools.ScrewDriver;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.Core.Definitions;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using CalriNia.Assembly.Utilities;
using CalriNia.Services.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using Tests.CalriNiaServices;
using UnityEngine;

namespace Tests.CalriNiaAssembly
{
    /// <summary>
    /// The ARES app's Assembly Extension (the prefab 035 SceneMonoInstaller instantiates) given an imported assembly model: a
    /// root with an AssemblyRoot, its version tag in the name and attachable parts, as an assembly asset bundle holds it (the
    /// engine stand-in reads no bundle). The model reaches 004's AssemblyImporter as the scene's CADImportProgressHandler hands
    /// over a finished import (its ImportCompleted), which the handler raises once its loader GUI has finished.
    /// </summary>
    internal static class AssemblyExtensionScene
    {
        static int s_importId = 9000;

        public static GameObject AssemblyModel(string name, params string[] parts)
        {
            var root = new GameObject(name);
            // The bundle's serialized AssemblyRoot holds its QR pose handler, without a saved transformation pose.
            var assemblyRoot = root.AddComponent<AssemblyRoot>();
            typeof(AssemblyRoot).GetField("<TransformationPoseHandler>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic)
                .SetValue(assemblyRoot, new QrTransformationPoseHandler(root.transform, default));
            foreach (var part in parts) new GameObject(part).AddComponent<Attachable>().transform.SetParent(root.transform, false);
            return root;
        }

        /// <summary>A part attached by touch (VirtualAttachable), made from its target in the model (the counterpart, its original
        /// instance), each with its mesh and material.</summary>
        public static VirtualAttachable VirtualPart(GameObject model, string name)
        {
            var target = MeshObject(name + "_Target", model);
            Identified(target.AddComponent<VirtualAttachableCounterPart>());
            var part = Identified(MeshObject(name, model).AddComponent<VirtualAttachable>());
            typeof(Attachable).GetField("<OriginalInstance>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(part, target);
            return part;
        }

        /// <summary>A grabbable part that snaps onto its target (RigidPart, its counterpart the target of the same name), each a
        /// 10 cm cube with its mesh and material, the part with the mesh collider a hand grabs it by.</summary>
        public static RigidPart RigidPart(GameObject model, string name, Vector3 position, Vector3 targetPosition)
        {
            var target = MeshObject(name, model);
            target.transform.localPosition = targetPosition;
            Identified(target.AddComponent<RigidCounterPart>());
            var partObject = MeshObject(name, model);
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
            var hole = MeshObject("Screw_" + group, model);
            hole.transform.localPosition = holePosition;
            hole.AddComponent<BoxCollider>();
            Identified(hole.AddComponent<ScrewCounterPart>()).GroupID = group;
            var box = MeshObject("ScrewBox_" + group, model);
            box.transform.localPosition = boxPosition;
            var screwObject = MeshObject("Screw_" + group, box);
            screwObject.AddComponent<MeshCollider>();
            screwObject.AddComponent<CustomGrabber>();
            var screw = Identified(screwObject.AddComponent<Screw>());
            screw.GroupID = group;
            typeof(Attachable).GetField("<OriginalInstance>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screw, hole);
            // The box (which gives its screws their box as it is enabled) with its list of screws.
            var screwBox = Identified(box.AddComponent<ScrewBox>());
            typeof(ScrewBox).GetField("_screws", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(screwBox, new List<Screw> { screw });

            var driverObject = MeshObject("ScrewDriver", model);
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

        /// <summary>A kinematic part (a lid) with two states: where it is (closed) and moved by the offset (open).</summary>
        public static KinematicObject KinematicPart(GameObject model, string name, Guid id, Vector3 openOffset)
        {
            var part = MeshObject(name, model);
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

        static readonly Mesh Cube = new Mesh { vertices = new[] { new Vector3(-0.05f, -0.05f, -0.05f), new Vector3(0.05f, 0.05f, 0.05f), new Vector3(0.05f, -0.05f, 0.05f) }, triangles = new[] { 0, 1, 2 } };

        static GameObject MeshObject(string name, GameObject parent)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.AddComponent<MeshFilter>().sharedMesh = Cube;
            go.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            return go;
        }

        /// <summary>The ARES scene's HUD (035 HudNotification with its toast), which AppManager's toasts are shown on.</summary>
        public static ToastMessageWorldspace SceneHudToast()
        {
            var hud = UnityEngine.Object.FindObjectOfType<HudNotification>();
            if (hud == null)
            {
                hud = new GameObject("HudNotification").AddComponent<HudNotification>();
                hud.ToastMessageWorldspace = new GameObject("Toast").AddComponent<ToastMessageWorldspace>();
                hud.ToastMessageWorldspace.transform.SetParent(hud.transform, false);
            }
            return hud.ToastMessageWorldspace;
        }

        /// <summary>The assembly sequence folder (XML trainings, CSV part lists) as the app reads and writes it.</summary>
        public static string SequenceFolder(AssemblyFileIOUtilities.SequenceFileExtension extension) =>
            AssemblyFileIOUtilities.GetSequenceDirectoryPath(extension).FullSystemPath;

        /// <summary>A binding of the Assembly Extension prefab's own container (its GameObjectContext, which AssemblyExtensionInstaller fills).</summary>
        public static T Resolve<T>() =>
            UnityEngine.Object.FindObjectOfType<AppManager>().GetComponent<Zenject.GameObjectContext>().Container.Resolve<T>();

        /// <summary>Hands the model to the scene's import progress handler's listeners as a finished import and runs frames until
        /// AppManager has made it the current assembly.</summary>
        public static AssemblyImportData CompleteImport(AresAppFixture app, GameObject model)
        {
            System.Threading.SynchronizationContext.SetSynchronizationContext(Engine.MainThreadContext);
            SceneHudToast();
            var handler = UnityEngine.Object.FindObjectOfType<CADImportProgressHandler>(true);
            var file = new CalriNiaFile(@"root\persistentpath\" + model.name + ".manifest");
            var args = new FileImportEventArgs(++s_importId, "UnityAssetBundle", file, null, new HashSet<GameObject> { model });
            var container = new CADImportProgressContainer(args) { Roots = new List<Transform> { model.transform } };
            var completed = (EventHandler<CADImportProgressContainer>)typeof(CADImportProgressHandler)
                .GetField(nameof(CADImportProgressHandler.ImportCompleted), BindingFlags.Instance | BindingFlags.NonPublic).GetValue(handler);
            // Each listener on its own: 035's scene importer, which needs the hierarchy tree the import service builds for a
            // real import, fails on this hand-over (logged) and does not keep the others from it.
            // AppManager makes the new assembly the current one and starts a mode (the default for the first, else the one before).
            var modeSet = false;
            EventHandler<AppMode> onSwitched = (_, mode) => modeSet |= mode >= 0;
            AppManager.AppModeSwitched += onSwitched;
            try
            {
                foreach (EventHandler<CADImportProgressContainer> listener in completed.GetInvocationList())
                {
                    try { listener(handler, container); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                app.Session.TickUntil(() => AppManager.CurrentAssemblyData?.ImportId == args.ImportId && modeSet, 10);
                app.Session.Tick(5);
            }
            finally
            {
                AppManager.AppModeSwitched -= onSwitched;
            }
            return AppManager.CurrentAssemblyData;
        }

        /// <summary>Authors a training as an admin does: imports an assembly of virtual parts, switches to Admin, touches the parts
        /// in the given order (a touch attaches one) and exports the sequence from the hand menu (AppManager.Export), which writes
        /// the training XML and the CSV part list.</summary>
        public static AssemblyImportData AuthorTraining(AresAppFixture app, string assembly, params string[] touchOrder) =>
            AuthorTraining(app, assembly, touchOrder, touchOrder);

        /// <param name="parts">The assembly's parts, of which the admin touches those in touchOrder.</param>
        public static AssemblyImportData AuthorTraining(AresAppFixture app, string assembly, string[] parts, string[] touchOrder)
        {
            var model = AssemblyModel(assembly + " [v2024.0.0.0]");
            foreach (var part in parts) VirtualPart(model, part);
            var data = CompleteImport(app, model);
            SwitchMode(app, AppMode.Admin);
            foreach (var part in touchOrder)
            {
                model.transform.Find(part).GetComponent<CustomGrabber>().TryingToManipulateStarted.Invoke(null);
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
