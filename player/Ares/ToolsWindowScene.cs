using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.HeaderTabs;
using CalriNia.ARES.Systems.ContentCreation;
using CalriNia.VeldeLin.Utilities.Enums;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The tools window (the hand menu's tools entry): 035's content-creation window handler with a tab per tool, each naming the
    /// scene's panel mediator of that tool (measurement, exploded view, cross section, multimedia, hand capture, hand collision,
    /// stack tool, compare tool, annotations, object animation), and its window: a detachable menu first (the hand menu takes the
    /// window's first GUI element) holding the multi-panel window, whose flat and circular headers get a tab per tool, injected
    /// from the scene when the controller instantiates it (the stack and compare panels come from the scene's factories).
    /// </summary>
    public static class ToolsWindowScene
    {
        static readonly (ContentCreationMode mode, Type panel)[] Tools =
        {
            (ContentCreationMode.Measurement, typeof(CalriNia.ARES.Systems.ContentCreation.Measurement.MeasurementPanelMediator)),
            (ContentCreationMode.Explosion, typeof(CalriNia.ARES.Systems.ObjectInteraction.Explosion.ExplosionDisassemblyMediator)),
            (ContentCreationMode.Visualization, typeof(CalriNia.ARES.Systems.ObjectInteraction.CrossSection.CrossSectionPanelMediator)),
            (ContentCreationMode.Multimedia, typeof(CalriNia.ARES.Systems.MultimediaTool.MultimediaToolGUIMediator)),
            (ContentCreationMode.HandCapture, typeof(CalriNia.ARES.Systems.Tools.HandCapture.HandCapturePanelGUIMediator)),
            (ContentCreationMode.Collision, typeof(CalriNia.ARES.Systems.CollisionTools.HandCollisionPanelGUIMediator)),
            (ContentCreationMode.StackObjects, typeof(CalriNia.ARES.Systems.ObjectInteraction.StackTool.StackToolMediator)),
            (ContentCreationMode.ComparingObjects, typeof(CalriNia.ARES.Systems.ObjectInteraction.CompareTool.ComparingToolMediator)),
            (ContentCreationMode.Annotation, typeof(CalriNia.ARES.Systems.ObjectInteraction.Annotation.AnnotationMediator)),
            (ContentCreationMode.ObjectAnimation, typeof(ObjectAnimationMediator)),
        };

        /// <summary>Puts the window's handler and the tools' panel mediators in the scene (before the installers link the scene's
        /// objects), with a tab per tool.</summary>
        public static void Place(Func<Type, Component> sceneComponent)
        {
            var tabs = new List<ContentCreationPanelModeContainer>();
            foreach (var (mode, panel) in Tools)
            {
                var tab = new ContentCreationPanelModeContainer();
                SerializedData.Set(tab, "_mode", mode);
                SerializedData.Set(tab, "_panelMediator", sceneComponent(panel));
                SerializedData.Set(tab, "_headerTabContent", new HeaderTabContent());
                tabs.Add(tab);
            }
            SerializedData.Set(sceneComponent(typeof(ContentCreationPanelWindowHandler)), "_panelContainers", tabs);
            CrossSectionScene.Place(sceneComponent);
        }

        /// <summary>The window prefab and the tools' panels, once the scene's GUI mediators have their GUI containers.</summary>
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var window = Engine.CreatePrefab("ToolsWindow");
            SceneTools.DetachableWindow(window);
            window.AddComponent<Zenject.ZenAutoInjecter>();
            var element = window.AddComponent<ContentCreationPanelWindowGUIElement>();
            GuiScene.Fill(element, window, 1);
            foreach (var header in window.GetComponentsInChildren<BaseGUIHeader>(true)) InteractionWindowTabs.Tabs(header, 0);
            SerializedData.Set(GuiScene.Profile<ContentCreationWindowGUIProfile>(sceneComponent(typeof(ContentCreationPanelWindowHandler))), "_GUIPrefab", element);
            // The tools' panels: filled down to their leaves with their drop-downs' lists, injected from the scene when their
            // controllers instantiate them.
            foreach (var (_, panel) in Tools)
                if (GuiScene.Profile<CalriNia.VeldeLin.Core.GUI.BaseCalnoDexGUIProfile>(sceneComponent(panel)) is { } profile)
                    foreach (var field in profile.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
                    {
                        var prefab = field.GetValue(profile) is Component component ? component.gameObject : field.GetValue(profile) as GameObject;
                        if (prefab == null || prefab.GetComponent<Zenject.ZenAutoInjecter>() != null) continue;
                        prefab.AddComponent<Zenject.ZenAutoInjecter>();
                        GuiPrefabs.DropDowns(prefab);
                    }
            MeasurementPanelScene.Build(sceneComponent);
            AnnotationPanelScene.Build(sceneComponent);
            ExplosionPanelScene.Build(sceneComponent);
            CrossSectionScene.Build(sceneComponent);
            StackingPanelScene.Build();
            CompareToolScene.Build();
            HandCapturePanelScene.Build(sceneComponent);
            CollisionPanelScene.Build(sceneComponent);
            ObjectAnimationPanelScene.Build(sceneComponent);
        }
    }
}
