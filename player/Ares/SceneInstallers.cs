using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The ARES scene's MonoInstallers (035 SceneMonoInstaller and its siblings) with the scene objects their inspector fields
    /// name: each field of a component type gets a scene object holding that component (a prefab template, not in the scene,
    /// for the fields the installer instantiates from prefabs); each field of a ScriptableObject type (view models) gets an
    /// instance. The objects start inactive and wake with the scene, after the SceneContext has injected them.
    /// </summary>
    public static class SceneInstallers
    {
        public static readonly string[] Names = { "SceneMonoInstaller" };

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

        public static MonoInstaller Build(Type installerType, GameObject sceneRoot, List<GameObject> sceneObjects)
        {
            var installerObject = new GameObject(installerType.Name);
            installerObject.SetActive(false);
            installerObject.transform.SetParent(sceneRoot.transform, false);
            var installer = (MonoInstaller)installerObject.AddComponent(installerType);
            foreach (var field in installerType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                var type = field.FieldType;
                if (type.IsAbstract) continue;
                if (typeof(Component).IsAssignableFrom(type))
                {
                    var holder = new GameObject(field.Name);
                    holder.SetActive(false);
                    if (!IsPrefab(field)) { holder.transform.SetParent(sceneRoot.transform, false); sceneObjects.Add(holder); }
                    field.SetValue(installer, holder.AddComponent(type));
                }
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

        static bool IsPrefab(FieldInfo field) =>
            field.Name.EndsWith("Prefab", StringComparison.Ordinal) || field.Name == "_omniverseConnectorLocator";
    }
}
