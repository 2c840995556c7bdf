using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Systems.ObjectInteraction.CrossSection;
using CalriNia.Services.MultiUser;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// Cross sections (the tools window's visualization tab) as the scene and the art hold them: the widget mediator's network
    /// container per widget (plane, two boxes, two spheres, each with its persistent network identity) and its toasts' strings (the
    /// key is the text, as the clipping sides' strings); its widget menu with a spawn
    /// point per widget group and a grabbable widget prefab per group (an object manipulator with its constraints, a collider, its
    /// texts and its own delete, clip and lock buttons); the panel's alignment drop-downs (their choices), spawn anchor and a
    /// clipping-side button per group.
    /// </summary>
    public static class CrossSectionScene
    {
        static readonly (CrossSectionGroupType group, CrossSectionType[] types)[] Groups =
        {
            (CrossSectionGroupType.PlaneGroup, new[] { CrossSectionType.Plane }),
            (CrossSectionGroupType.BoxGroup, new[] { CrossSectionType.Box, CrossSectionType.Box2 }),
            (CrossSectionGroupType.SphereGroup, new[] { CrossSectionType.Sphere, CrossSectionType.Sphere2 }),
        };

        /// <summary>The network containers, before the scene's network identities are numbered, and the toasts' strings.</summary>
        public static void Place(Func<Type, Component> sceneComponent)
        {
            var mediator = sceneComponent(typeof(CrossSectionWidgetMediator));
            var containers = new List<CrossSectionToolNetworkContainer>();
            foreach (CrossSectionType type in Enum.GetValues(typeof(CrossSectionType)))
            {
                var holder = SceneTools.Child(type + " Network Container", mediator.gameObject);
                holder.AddComponent<PersistentNetworkIdentity>();
                var container = holder.AddComponent<CrossSectionToolNetworkContainer>();
                SerializedData.Set(container, "_crossSectionType", type);
                container.ClippingSidePositiveString = new UnityEngine.Localization.LocalizedString("CrossSection", "Clip Inside");
                container.ClippingSideNegativeString = new UnityEngine.Localization.LocalizedString("CrossSection", "Clip Outside");
                containers.Add(container);
            }
            SerializedData.Set(mediator, "_widgetToolNetworkContainers", containers);
            foreach (var (field, text) in new[] { ("_importModelToAlignStrEvent", "Import a model to align the box to it"), ("_cannotAlignLockedWidgetStrEvent", "A locked widget cannot be aligned") })
            {
                var toast = SceneTools.Child(field, mediator.gameObject).AddComponent<UnityEngine.Localization.Components.LocalizeStringEvent>();
                toast.StringReference = new UnityEngine.Localization.LocalizedString("CrossSection", text);
                SerializedData.Set(mediator, field, toast);
            }
        }

        /// <summary>The widget menu and the panel, once the mediators have their GUI containers.</summary>
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var profile = GuiScene.Profile<CrossSectionWidgetsGUIProfile>(sceneComponent(typeof(CrossSectionWidgetMediator)));
            var menu = Engine.CreatePrefab("CrossSectionWidgetMenu");
            var spawnPoints = new List<CrossSectionSpawnPoint>();
            profile.WidgetPrefabTypeContainers = new List<WidgetPrefabTypeContainer>();
            foreach (var (group, types) in Groups)
            {
                spawnPoints.Add(new CrossSectionSpawnPoint { _widgetGroup = group, _spawnPoint = SceneTools.Child(group + " Spawn Point", menu).transform });
                profile.WidgetPrefabTypeContainers.Add(new WidgetPrefabTypeContainer
                    { CrossSectionGroupType = group, HomogeneousWidgetTypes = new List<CrossSectionType>(types), Widget = Widget(group + "Widget") });
            }
            SerializedData.Set(profile.CrossSectionWidgetMenuPrefab = menu.AddComponent<CrossSectionWidgetMenu>(), "_widgetMenuParents", spawnPoints.ToArray());

            var panel = GuiScene.Profile<CrossSectionGUIPanelProfile>(sceneComponent(typeof(CrossSectionPanelMediator))).GUIPrefab;
            foreach (var (dropDown, choices) in new[] { ("_boxCrossSectionDropDown", typeof(BoxAlingmentType)), ("_planeCrossSectionDropDown", typeof(PlaneAlingmentType)) })
            {
                var items = new List<DropDownItemContainer>();
                // A row per value (the panel takes the row's position for the value): an alias (BoxAlingmentType's Global) has no row.
                foreach (var choice in Enum.GetValues(choices).Cast<Enum>().Distinct()) items.Add(new DropDownItemContainer { Text = choice.ToString(), UseLocaID = false, UseIcon = false });
                ((CanvasRegularDropDown)SerializedData.Get(panel, dropDown)).RegularDropDownContainer.DropDownItems = items;
            }
            var clippingButtons = new List<Interactable>();
            foreach (var (group, _) in Groups)
            {
                var button = SceneTools.Child(group + " Clipping Side", panel.gameObject);
                SerializedData.Set(button.AddComponent<ClippingSideButton>(), "_crossSectionGroup", group);
                SerializedData.Set(button.GetComponent<ClippingSideButton>(), "_localizeStringEvent", SceneTools.Child("Label", button).AddComponent<UnityEngine.Localization.Components.LocalizeStringEvent>());
                clippingButtons.Add(button.AddComponent<Interactable>());
            }
            SerializedData.Set(panel, "_widgetGroupClippingButtons", clippingButtons.ToArray());
        }

        /// <summary>A widget: grabbable (object manipulator, move/rotate/scale constraints, collider), injected when the menu makes it, with
        /// its visual and its button panel's prefab (the panel stays on top of the visual).</summary>
        static CrossSectionWidget Widget(string name)
        {
            var prefab = Engine.CreatePrefab(name);
            foreach (var type in new[] { typeof(Zenject.ZenAutoInjecter), typeof(BoxCollider), typeof(ObjectManipulator), typeof(Microsoft.MixedReality.Toolkit.Utilities.MoveAxisConstraint),
                         typeof(Microsoft.MixedReality.Toolkit.Utilities.RotationAxisConstraint), typeof(Microsoft.MixedReality.Toolkit.Utilities.MinMaxScaleConstraint) })
                prefab.AddComponent(type);
            // The manipulator moves the widget itself.
            prefab.GetComponent<ObjectManipulator>().HostTransform = prefab.transform;
            var widget = prefab.AddComponent<CrossSectionWidget>();
            var ui = GuiPrefabs.Prefab(name + "Ui", typeof(CrossSectionWidgetUi), typeof(UtilityBox.StayOnMeshTop)).GetComponent<CrossSectionWidgetUi>();
            // The lock toggle shows its state with its image.
            ui._lockUIToggleButton.gameObject.AddComponent<ButtonImageChangerGUI>();
            GuiPrefabs.FillAll(ui.gameObject);
            SerializedData.Set(widget, "_crossSectionWidgetUi", ui);
            var visual = SceneTools.Child("Visual", prefab);
            visual.AddComponent<MeshFilter>();
            visual.AddComponent<MeshRenderer>();
            GuiPrefabs.FillAll(prefab);
            return widget;
        }
    }
}
