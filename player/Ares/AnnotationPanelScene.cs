using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The annotation panel (the tools window's annotation tab) as its art holds it: the mode buttons bound to the annotation view
    /// model on the mediator's object (a command each), the list of annotations (a row each), the stamp and the drawing hand's
    /// drop-downs (left, right), injected from the scene when the window instantiates it; the annotation cursor is the measurement
    /// cursor's prefab.
    /// </summary>
    public static class AnnotationPanelScene
    {
        static readonly string[] Modes =
        {
            "FreeDraw2DMode", "FreeDraw3DMode", "LineDrawMode", "ArrowDrawMode", "CircleDrawMode", "SquareDrawMode", "StampsNotationMode", "TextBoxNotationMode",
        };

        public static void Build(Func<Type, Component> sceneComponent)
        {
            var mediator = sceneComponent(typeof(AnnotationMediator));
            mediator.gameObject.AddComponent<AnnotationViewModel>();
            var prefab = Engine.CreatePrefab("AnnotationPanel");
            prefab.AddComponent<Zenject.ZenAutoInjecter>();
            var panel = prefab.AddComponent<AnnotationPanel>();
            foreach (var hand in new[] { "Left", "Right" })
                panel.HandTypeDropdownContainers.Add(new DropDownItemContainer { Text = hand, UseLocaID = false, UseIcon = false });
            GuiPrefabs.DropDowns(prefab);
            GuiPrefabs.ListRows(prefab, typeof(CalriNia.ARES.GlobalGUI.ScrollableLists.AresScrollableList), typeof(AnnotationListItem));
            GuiPrefabs.CommandButtons(prefab, typeof(AnnotationViewModel), Modes);
            SerializedData.Set(mediator, "_guiPrefab", panel);
            SerializedData.Set(mediator, "_annotationCursorObject", GuiScene.Profile<MeasurementManagerGUIProfile>(sceneComponent(typeof(MeasurementManager))).Cursor);
        }
    }
}
