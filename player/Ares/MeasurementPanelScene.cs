using System;
using System.Collections.Generic;
using CalriNia.ARES.GlobalGUI.DropDowns;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.Systems.ContentCreation.Measurement;
using Microsoft.MixedReality.Toolkit.Utilities;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The measurement panel (the tools window's measurement tab) as its art holds it: a header tab per measurement mode of the
    /// measurement manager's profile, the list of measurements (a row each) and the measuring hand's drop-down (left, right),
    /// filled down to its leaves; and the manager's cursor, which an orbital solver keeps in front of the measuring hand's index
    /// tip (injected when the manager instantiates it: it reads the MX Ink setting), and the select action that adds a point.
    /// </summary>
    public static class MeasurementPanelScene
    {
        public static void Build(Func<Type, Component> sceneComponent)
        {
            var panel = GuiScene.Profile<MeasurementPanelGUIProfile>(sceneComponent(typeof(MeasurementPanelMediator)))._panel;
            panel.HandTypeDropdownContainers = new List<DropDownItemContainer>();
            foreach (var hand in new[] { "Left", "Right" })
                panel.HandTypeDropdownContainers.Add(new DropDownItemContainer { Text = hand, UseLocaID = false, UseIcon = false });
            GuiPrefabs.FillAll(panel.gameObject);
            GuiPrefabs.ListRows(panel.gameObject, typeof(AresScrollableList), typeof(MeasurementListItem));
            var manager = GuiScene.Profile<MeasurementManagerGUIProfile>(sceneComponent(typeof(MeasurementManager)));
            InteractionWindowTabs.Tabs((CalriNia.ARES.GlobalGUI.HeaderTabs.FlatHeader)SerializedData.Get(panel, "_header"), manager.MeasurementModeOptions.Count);

            // A point is added with the hand's select action (MRTK's "Select", an air tap).
            SerializedData.Set(sceneComponent(typeof(CalriNia.ARES.Systems.ContentCreation.ContentCreatorInputManager)), "_requestMeasurementAction",
                new Microsoft.MixedReality.Toolkit.Input.MixedRealityInputAction(1, "Select", Microsoft.MixedReality.Toolkit.Utilities.AxisType.Digital));
            var cursor = manager.Cursor.gameObject;
            cursor.AddComponent<Zenject.ZenAutoInjecter>();
            var solverHandler = cursor.AddComponent<SolverHandler>();
            solverHandler.TrackedTargetType = TrackedObjectType.HandJoint;
            solverHandler.TrackedHandJoint = TrackedHandJoint.IndexTip;
            SerializedData.Set(manager.Cursor, "_solverHandler", solverHandler);
            SerializedData.Set(manager.Cursor, "_extendedOrbitalSolver", cursor.AddComponent<ExtendedOrbitalSolver>());
        }
    }
}
