using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using CalriNia.VeldeLin.Utilities.PlatformUtils;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The GUI containers of the scene's GUI mediators, as their inspectors hold them: one container per mediator for every
    /// platform, naming the GUI controller class that implements the interface the container's field asks for, with a blank
    /// GUI profile whose prefabs carry the components the profile names (and, one level of children each, the components
    /// those name), as the GUI art's prefabs would. Mediators that a scene file of the player already gives containers keep them.
    /// </summary>
    public static class GuiScene
    {
        const BindingFlags Instance = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly System.Reflection.Assembly Scripts = typeof(BaseCalriNiaGUIMediator).Assembly;
        /// <summary>How deep prefab components get children for the components they name.</summary>
        const int PrefabDepth = 3;

        public static void Build(IEnumerable<Component> sceneComponents)
        {
            foreach (var mediator in sceneComponents.OfType<BaseCalriNiaGUIMediator>().ToList())
                foreach (var field in SerializedFields(mediator.GetType()))
                {
                    if (!(field.GetValue(mediator) is IList list) || list.Count > 0) continue;
                    var containerType = ElementType(field.FieldType);
                    if (containerType == null || !typeof(BaseCalnoDexGUIContainer).IsAssignableFrom(containerType) || containerType.IsAbstract) continue;
                    var container = Container(containerType, mediator.GetType().Name);
                    if (container != null) list.Add(container);
                }
        }

        /// <summary>The GUI profile of the mediator's (first) GUI container, for the scene content that fills it further.</summary>
        public static T Profile<T>(Component mediator) where T : BaseCalnoDexGUIProfile
        {
            foreach (var field in SerializedFields(mediator.GetType()))
                if (field.GetValue(mediator) is IList list && list.Count > 0 && list[0] is BaseCalnoDexGUIContainer container)
                {
                    container.PassParametersToParentClassContainer();
                    return (T)container.GUIProfile;
                }
            return null;
        }

        /// <summary>A container of the type: every platform, the controller class and a profile with its prefabs.</summary>
        public static BaseCalnoDexGUIContainer Container(Type containerType, string name)
        {
            var container = (BaseCalnoDexGUIContainer)Activator.CreateInstance(containerType);
            container.ContainerName = name;
            container.GUIDeviceParameters = new GUIPlatformParameters();
            Type profileType = null;
            FieldInfo controllerField = null;
            for (var type = containerType; type != null && type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(Instance))
                {
                    if (field.FieldType == typeof(SystemType) && field.GetCustomAttribute<ImplementsAttribute>() != null && controllerField == null)
                        controllerField = field;
                    else if (typeof(BaseCalnoDexGUIProfile).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && profileType == null)
                    {
                        profileType = field.FieldType;
                        field.SetValue(container, Profile(profileType, name));
                    }
                }
            if (controllerField == null || profileType == null) return null;
            var controller = Controller(controllerField.GetCustomAttribute<ImplementsAttribute>().InterfaceType, profileType);
            if (controller == null) return null;
            controllerField.SetValue(container, new SystemType(controller));
            return container;
        }

        /// <summary>The concrete GUI controller class implementing the interface, built (as the mediator builds it) from the profile.</summary>
        static Type Controller(Type controllerInterface, Type profileType) =>
            Scripts.GetTypes().FirstOrDefault(type => !type.IsAbstract && !type.ContainsGenericParameters && controllerInterface.IsAssignableFrom(type)
                && type.GetConstructors().Any(c => c.GetParameters().Length == 2 && c.GetParameters()[0].ParameterType.IsAssignableFrom(profileType)));

        /// <summary>A blank profile asset whose prefab fields hold prefabs with the components they name.</summary>
        static ScriptableObject Profile(Type profileType, string name)
        {
            var profile = ScriptableObject.CreateInstance(profileType);
            profile.name = name + " GUI Profile";
            Fill(profile, null, 0);
            return profile;
        }

        /// <summary>Gives an object's empty serialized fields what a scene or prefab file would: empty lists, blank assets, new
        /// serializable values, and components (on a new prefab, or on a child of the prefab the object belongs to).</summary>
        internal static void Fill(object target, GameObject prefab, int depth)
        {
            for (var type = target.GetType(); type != null && type != typeof(MonoBehaviour) && type != typeof(ScriptableObject) && type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(Instance))
                {
                    if (!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null || field.IsInitOnly || field.IsNotSerialized) continue;
                    var fieldType = field.FieldType;
                    var value = field.GetValue(target);
                    // A class type the inspector picks among those implementing an interface (e.g. a profile's raycast).
                    if (fieldType == typeof(SystemType) && field.GetCustomAttribute<ImplementsAttribute>() is ImplementsAttribute implements
                        && (value as SystemType)?.Type == null)
                    {
                        var implementation = Scripts.GetTypes().FirstOrDefault(t => !t.IsAbstract && !t.ContainsGenericParameters
                            && implements.InterfaceType.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null);
                        if (implementation != null) field.SetValue(target, new SystemType(implementation));
                        continue;
                    }
                    if (value is UnityEngine.Object unityObject ? unityObject != null : value != null) continue;
                    if (fieldType.IsArray) field.SetValue(target, Array.CreateInstance(fieldType.GetElementType(), 0));
                    else if (fieldType.IsGenericType && fieldType.GetGenericTypeDefinition() == typeof(List<>)) field.SetValue(target, Activator.CreateInstance(fieldType));
                    else if (typeof(ScriptableObject).IsAssignableFrom(fieldType) && !fieldType.IsAbstract && !fieldType.ContainsGenericParameters)
                    {
                        var asset = Named(ScriptableObject.CreateInstance(fieldType), field.Name);
                        // The asset's own values (its empty lists, its prefabs).
                        if (depth < PrefabDepth) Fill(asset, null, depth + 1);
                        field.SetValue(target, asset);
                    }
                    else if (fieldType == typeof(GameObject))
                        field.SetValue(target, prefab == null ? Engine.CreatePrefab(field.Name) : Child(prefab, field.Name));
                    else if (typeof(TMPro.TMP_Text).IsAssignableFrom(fieldType) && depth < PrefabDepth)
                    {
                        // The art's texts: UI texts with their localized-string component.
                        var text = Component(fieldType.IsAbstract ? typeof(TMPro.TextMeshProUGUI) : fieldType, prefab, field.Name, depth);
                        text.gameObject.AddComponent<UnityEngine.Localization.Components.LocalizeStringEvent>();
                        field.SetValue(target, text);
                    }
                    else if (typeof(Component).IsAssignableFrom(fieldType) && depth < PrefabDepth && !fieldType.IsAbstract && !fieldType.ContainsGenericParameters
                             && !typeof(BaseCalnoDexMediator).IsAssignableFrom(fieldType))
                        field.SetValue(target, Component(fieldType, prefab, field.Name, depth));
                    else if (SceneInstallers.IsSerializableClass(fieldType))
                        field.SetValue(target, Activator.CreateInstance(fieldType));
                }
        }

        /// <summary>A component the object names: a prefab of its own for an asset's field, else a child of the prefab named after the
        /// field (each field its own object, as the art's buttons and toggles are); the window's own element is the root's.</summary>
        static Component Component(Type type, GameObject prefab, string name, int depth)
        {
            if (type == typeof(Transform)) return prefab == null ? Engine.CreatePrefab(name).transform : Child(prefab, name).transform;
            if (type == typeof(RectTransform))
                return (prefab == null ? Engine.CreatePrefab(name) : Child(prefab, name)).AddComponent<RectTransform>();
            Component component;
            if (prefab == null)
            {
                var root = Engine.CreatePrefab(name);
                component = root.AddComponent(type);
                Fill(component, root, depth + 1);
                return component;
            }
            // A part's reference to the window's own element (on the prefab's root) names that one.
            if (prefab.GetComponent(type) is Component window) return window;
            var child = Child(prefab, name);
            component = child.AddComponent(type);
            // The art's app actions are clicked through an MRTK interactable on their object.
            if (type == typeof(CalriNia.VeldeLin.Definitions.UserInterface.CalriNiaAction)) child.AddComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>();
            Fill(component, PartsHolder(component, prefab), depth + 1);
            return component;
        }

        /// <summary>Where a component's parts go: a drop-down and a slider hold their own (title button, header, list; pinch slider,
        /// tick marks), other parts stand on the prefab.</summary>
        internal static GameObject PartsHolder(Component component, GameObject prefab) =>
            component is CalriNia.ARES.GlobalGUI.DropDowns.CanvasRegularDropDown || component is CalriNia.ARES.GlobalGUI.Slider.CalriNiaSlider ? component.gameObject : prefab;

        static GameObject Child(GameObject parent, string name)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        static ScriptableObject Named(ScriptableObject asset, string name)
        {
            asset.name = name;
            return asset;
        }

        static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (var field in type.GetFields(Instance))
                    if (field.IsPublic || field.GetCustomAttribute<SerializeField>() != null)
                        yield return field;
        }

        static Type ElementType(Type listType) =>
            listType.IsGenericType && listType.GetGenericTypeDefinition() == typeof(List<>) ? listType.GetGenericArguments()[0] : null;
    }
}
