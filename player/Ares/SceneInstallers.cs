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

        /// <summary>Scene objects that no installer field names and that the scene binds itself (a Zenject ZenjectBinding component on
        /// the object): other scene objects [Inject] them.</summary>
        public static readonly Type[] SceneBindings =
        {
            typeof(CalriNia.ARES.Systems.ContentCreation.Measurement.MeasurementManager),
        };

        /// <summary>Scene objects that neither an installer field names nor anything injects, but that finish services' start-up:
        /// the bar-code tracker configuration (QRCodeReaderHandler), the multi-user service's device, user and world
        /// (MultiUserInitializationMediator) and the general import service's completion (CADFileImporter).</summary>
        public static readonly Type[] SceneObjects =
        {
            typeof(CalriNia.ARES.Systems.SpatialAwareness.QRCodeReading.QRCodeReaderHandler),
            typeof(CalriNia.ARES.Systems.MultiUser.Initialization.MultiUserInitializationMediator),
            typeof(CalriNia.ARES.Systems.Import.CADImport.CADFileImporter),
        };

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
            var bound = new List<Component>();
            foreach (var type in SceneBindings) bound.Add(SceneComponent(type, sceneRoot, sceneObjects, sceneComponents));
            foreach (var type in SceneObjects) SceneComponent(type, sceneRoot, sceneObjects, sceneComponents);
            foreach (var component in new List<Component>(sceneComponents.Values)) Link(component, sceneComponents);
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
                    foreach (var prefabComponent in template.GetComponents<Component>()) Link(prefabComponent, sceneComponents);
                }
                else if (typeof(Component).IsAssignableFrom(type)) field.SetValue(installer, SceneComponent(type, sceneRoot, sceneObjects, sceneComponents));
                else if (typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    var asset = ScriptableObject.CreateInstance(type);
                    asset.name = field.Name;
                    field.SetValue(installer, asset);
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

        /// <summary>Sets the object's inspector references to the scene's other objects (as they are dragged in in the editor) and its
        /// empty inspector lists.</summary>
        public static void Link(Component component, Dictionary<Type, Component> sceneComponents)
        {
            for (var type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType)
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
                    if (!typeof(Component).IsAssignableFrom(field.FieldType) || field.GetValue(component) as Component != null) continue;
                    if (sceneComponents.TryGetValue(field.FieldType, out var target) && target != component) field.SetValue(component, target);
                }
            }
        }

        static bool IsPrefab(FieldInfo field) =>
            field.Name.EndsWith("Prefab", StringComparison.Ordinal) || PrefabFields.Contains(field.Name);
    }
}
