using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The ARES scene's MonoInstallers (035 SceneMonoInstaller, SelectionInstaller, Windows_IsarComponents_Installer,
    /// VisionLibTrackerInstaller) with the scene objects their inspector fields name: each field of a component type gets a scene
    /// object holding that component (one per type, shared by the installers that name it, as one scene object is dragged into
    /// several inspectors), or a prefab asset (Engine.CreatePrefab), not in the scene, for the fields the installers instantiate from prefabs; each
    /// field of a ScriptableObject type (view models) gets an instance. The objects start inactive and wake with the scene, after
    /// the SceneContext has injected them.
    /// </summary>
    public static class SceneInstallers
    {
        public static readonly string[] Names =
        {
            "SceneMonoInstaller", "SelectionInstaller", "Windows_IsarComponents_Installer",
            "CalriNia.ARES.Systems.ModelTracking.VisionLibTrackerInstaller", "CalriNia.Services.SpectatorHelpers.SpectatorView_Installer",
        };

        /// <summary>Fields that hold prefabs the installers instantiate (FromComponentInNewPrefab) though their names do not say so.</summary>
        static readonly HashSet<string> PrefabFields = new HashSet<string>
        {
            "_omniverseConnectorLocator", "AresArSession", "ServerTabAnnotationMediator", "IsarTrackingConfiguration",
        };

        /// <summary>Prefab fields whose prefab carries a component beside (or, for a GameObject field, instead of) the field's type.</summary>
        static readonly Dictionary<string, Type> PrefabCarries = new Dictionary<string, Type>
        {
            { "SpectatorViewFacade", typeof(global::SpectatorView_Facade) },
            { "IsarTrackingConfiguration", typeof(CalriNia.ARES.Systems.ModelTracking.VisionLibTrackingController) },
        };

        /// <summary>Prefab fields (GameObject) that the objects instantiate and use no further: a blank prefab stands in for the art.</summary>
        static readonly HashSet<string> BlankPrefabs = new HashSet<string> { "_trackingUiBar" };

        /// <summary>Scene objects that no installer field names and that the scene binds itself (a Zenject ZenjectBinding component on
        /// the object): other scene objects [Inject] them.</summary>
        public static readonly Type[] SceneBindings =
        {
            typeof(CalriNia.ARES.Systems.ContentCreation.Measurement.MeasurementManager),
            typeof(CalriNia.ARES.Systems.ObjectInteraction.Manipulation.ManipulationPanelMediator),
        };

        /// <summary>Scene objects that neither an installer field names nor anything injects, but that finish services' start-up:
        /// the bar-code tracker configuration (QRCodeReaderHandler), the multi-user service's device, user and world
        /// (MultiUserInitializationMediator), the general import service's completion (CADFileImporter) and the hierarchy trees
        /// (HierarchyTreeSupervisor); and the session's synchronisation of the shared models' metadata and of the app world's height.</summary>
        public static readonly Type[] SceneObjects =
        {
            typeof(CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading.QRCodeReaderHandler),
            typeof(CalriNia.ARES.Systems.MultiUser.Initialization.MultiUserInitializationMediator),
            typeof(CalriNia.ARES.Systems.Import.CADImport.CADFileImporter),
            // The hierarchy trees of the space and of the imported models (the import cube waits for them).
            typeof(CalriNia.ARES.Systems.Hierarchy.HierarchyTreeSupervisor),
            typeof(CalriNia.ARES.Systems.Metadata.Multiuser.MetadataSynchronisationManager),
            typeof(CalriNia.ARES.Systems.AppWorldManager.RealignmentSynchronisationMediator),
            // The measurement panel's delete button (its MeasurementDeleted event) deletes the measurement through it.
            typeof(CalriNia.ARES.Systems.ContentCreation.ContentCreatorManager),
        };

        /// <summary>Plain scene objects (no mediators) that the mediators' inspectors name and use at start-up.</summary>
        static readonly Type[] SceneParts = { typeof(CalriNia.ARES.Runtime.Systems.EnableMxInkSettingObserver) };

        /// <summary>Finds the installer types that are in the build.</summary>
        public static List<Type> Available()
        {
            var types = new List<Type>();
            foreach (var name in Names)
            {
                var type = typeof(CalriNia.VeldeLin.Core.Application.CalnoDex).Assembly.GetType(name);
                if (type != null) types.Add(type);
            }
            return types;
        }

        /// <summary>Builds the installers of the given types on the scene root; the scene objects they name are added to sceneObjects
        /// (the scene's components by type in sceneComponents).</summary>
        public static List<MonoInstaller> Build(IEnumerable<Type> installerTypes, GameObject sceneRoot, List<GameObject> sceneObjects,
            Dictionary<Type, Component> sceneComponents)
        {
            var installers = new List<MonoInstaller>();
            foreach (var type in installerTypes) installers.Add(Build(type, sceneRoot, sceneObjects, sceneComponents));
            // SelectionInstaller binds the SelectionPanelMediator that SceneMonoInstaller binds too: in one context every resolve of it
            // would find two bindings, so the scene holds it in a GameObjectContext of its own (a sub-container of the scene's).
            var selection = installers.Find(installer => installer.GetType().Name == "SelectionInstaller");
            if (selection != null)
            {
                installers.Remove(selection);
                selection.gameObject.AddComponent<GameObjectContext>().Installers = new[] { selection };
            }
            var bound = new List<Component>();
            foreach (var type in SceneBindings) bound.Add(SceneComponent(type, sceneRoot, sceneObjects, sceneComponents));
            foreach (var type in SceneObjects) SceneComponent(type, sceneRoot, sceneObjects, sceneComponents);
            // Every scene object's inspector references, the objects made for them included.
            var linked = new HashSet<Component>();
            for (bool more = true; more;)
            {
                more = false;
                foreach (var component in new List<Component>(sceneComponents.Values))
                {
                    if (!linked.Add(component)) continue;
                    Link(component, type => SceneComponent(type, sceneRoot, sceneObjects, sceneComponents));
                    more = true;
                }
            }
            // Unity sets no order among a scene's objects; the player wakes those without a GUI first, so that the mediators the
            // player cannot give their GUI art (GUI containers and prefabs) come last in CalnoDex's callback queues, which stop at the
            // first callback that throws. The selection panel's mediator wakes with the first, as in the app's scene: it follows the
            // selection of the trees that become ready after it starts, and the space's tree (which holds the annotations) is one.
            var ordered = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(sceneObjects,
                o => HasGui(o) && !o.GetComponent<CalriNia.ARES.Systems.ObjectInteraction.Selection.SelectionPanelMediator>()));
            sceneObjects.Clear();
            sceneObjects.AddRange(ordered);
            // (A scene being loaded wakes its objects in hierarchy order.)
            foreach (var sceneObject in ordered) sceneObject.transform.SetAsLastSibling();
            sceneRoot.GetComponent<SceneContext>().PreInstall += () =>
            {
                foreach (var component in bound) sceneRoot.GetComponent<SceneContext>().Container.Bind(component.GetType()).FromInstance(component);
            };
            return installers;
        }

        static MonoInstaller Build(Type installerType, GameObject sceneRoot, List<GameObject> sceneObjects, Dictionary<Type, Component> sceneComponents)
        {
            var installerObject = new GameObject(installerType.Name);
            installerObject.SetActive(false);
            installerObject.transform.SetParent(sceneRoot.transform, false);
            var installer = (MonoInstaller)installerObject.AddComponent(installerType);
            foreach (var field in installerType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) continue;
                var type = field.FieldType;
                if (type.IsAbstract) continue;
                if (type == typeof(GameObject) && PrefabCarries.ContainsKey(field.Name) || typeof(Component).IsAssignableFrom(type) && IsPrefab(field))
                {
                    var template = Engine.CreatePrefab(field.Name);
                    if (PrefabCarries.TryGetValue(field.Name, out var carried)) template.AddComponent(carried);
                    field.SetValue(installer, type == typeof(GameObject) ? template : template.GetComponent(type) ?? template.AddComponent(type));
                    foreach (var prefabComponent in template.GetComponents<Component>()) Link(prefabComponent, null);
                    GuiScene.Build(template.GetComponents<Component>());
                }
                else if (typeof(Component).IsAssignableFrom(type)) field.SetValue(installer, SceneComponent(type, sceneRoot, sceneObjects, sceneComponents));
                else if (typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    field.SetValue(installer, Asset(type, field.Name));
                }
            }
            sceneObjects.Add(installerObject);
            return installer;
        }

        /// <summary>The scene's object holding a component of the type (made once, inactive until the scene wakes).</summary>
        public static Component SceneComponent(Type type, GameObject sceneRoot, List<GameObject> sceneObjects, Dictionary<Type, Component> sceneComponents)
        {
            if (sceneComponents.TryGetValue(type, out var existing)) return existing;
            var holder = new GameObject(type.Name);
            holder.SetActive(false);
            holder.transform.SetParent(sceneRoot.transform, false);
            sceneObjects.Add(holder);
            var component = holder.AddComponent(type);
            sceneComponents[type] = component;
            return component;
        }

        /// <summary>Sets the object's inspector references to the scene's mediators and the <see cref="SceneParts"/> (one per type, made
        /// when missing, as the scene holds each object it names), its assets to blank ones and its empty inspector lists to empty lists.
        /// A prefab (sceneObject null) names no scene object.</summary>
        static void Link(object component, Func<Type, Component> sceneObject, int depth = 0)
        {
            for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null || field.IsInitOnly) continue;
                    // Unity's deserialisation leaves no serialized list or array null: an empty inspector list is an empty list.
                    if (field.GetValue(component) == null && (field.FieldType.IsArray ||
                        field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                    {
                        field.SetValue(component, field.FieldType.IsArray ? Array.CreateInstance(field.FieldType.GetElementType(), 0) : Activator.CreateInstance(field.FieldType));
                        continue;
                    }
                    var fieldType = field.FieldType;
                    // Unity's deserialisation leaves no field of a serializable class null either (events, settings groups).
                    if (IsSerializableClass(fieldType))
                    {
                        if (field.GetValue(component) == null) field.SetValue(component, Activator.CreateInstance(fieldType));
                        // Its inspector references too (e.g. the mediators a tracking mediator uses).
                        if (depth < 2) Link(field.GetValue(component), sceneObject, depth + 1);
                        continue;
                    }
                    // The inspector's assets (notification containers, profiles): a blank instance where the scene names one.
                    if (typeof(ScriptableObject).IsAssignableFrom(fieldType) && !fieldType.IsAbstract && !fieldType.ContainsGenericParameters)
                    {
                        if (field.GetValue(component) as ScriptableObject == null) field.SetValue(component, Asset(fieldType, field.Name));
                        continue;
                    }
                    if (fieldType == typeof(GameObject) && field.GetValue(component) as GameObject == null && component is Component owner)
                    {
                        // A blank prefab for the prefabs the object instantiates; an inactive blank child for the scene object's parts.
                        if (sceneObject == null || BlankPrefabs.Contains(field.Name) || field.Name.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase))
                            field.SetValue(component, Engine.CreatePrefab(field.Name));
                        else
                        {
                            var part = new GameObject(field.Name);
                            part.SetActive(false);
                            part.transform.SetParent(owner.transform, false);
                            field.SetValue(component, part);
                        }
                        continue;
                    }
                    if (!typeof(Component).IsAssignableFrom(fieldType) || field.GetValue(component) as Component != null) continue;
                    if (sceneObject == null || fieldType.IsAbstract || !typeof(CalriNia.VeldeLin.Core.Mediators.BaseCalnoDexMediator).IsAssignableFrom(fieldType)
                        && Array.IndexOf(SceneParts, fieldType) < 0) continue;
                    var target = sceneObject(fieldType);
                    if (target != component) field.SetValue(component, target);
                }
            }
        }

        /// <summary>A blank asset of the type; a notification container gets the buttons its kind has (labels left empty).</summary>
        static ScriptableObject Asset(Type type, string name)
        {
            var asset = ScriptableObject.CreateInstance(type);
            asset.name = name;
            // The asset file's own values: empty lists, nested blank assets, prefabs for the components it names.
            GuiScene.Fill(asset, null, 0);
            if (asset is CalriNia.ARES.Systems.Notifications.BaseARESNotificationContainer notification)
            {
                // The export choice (SceneViewManager) is a confirmation asset with a button per export format and a cancel button.
                var count = name == "_exportExtensionConfirmationNotificationContainer" ? 5 : notification.ButtonCount;
                var buttons = new CalriNia.ARES.Systems.Notifications.ARESNotificationButtonContainer[count];
                for (int i = 0; i < buttons.Length; i++) buttons[i] = new CalriNia.ARES.Systems.Notifications.ARESNotificationButtonContainer();
                SerializedData.Set(notification, "_buttonContainer", buttons);
            }
            return asset;
        }

        internal static bool IsSerializableClass(Type type) =>
            type.IsClass && type.IsSerializable && !type.IsAbstract && type != typeof(string) && !typeof(Delegate).IsAssignableFrom(type)
            && !typeof(UnityEngine.Object).IsAssignableFrom(type) && !type.ContainsGenericParameters && type.GetConstructor(Type.EmptyTypes) != null;

        static bool HasGui(GameObject sceneObject) =>
            sceneObject.GetComponent<CalriNia.VeldeLin.Core.Mediators.BaseCalriNiaGUIMediator>() != null;

        static bool IsPrefab(FieldInfo field) =>
            field.Name.EndsWith("Prefab", StringComparison.Ordinal) || PrefabFields.Contains(field.Name);
    }
}
