using System;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.VeldeLin.Definitions.MRTK.BoundingBox;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The selection tools' widgets as their art holds them: point and commit's pointer widget; for the box, sphere and cyclops
    /// tools a widget controller with the spawn point of its preview widget and its apply button, whose preview widget is a
    /// grabbable collider (its object manipulator moves the widget itself) with its "grab me" text.
    /// </summary>
    public static class SelectionWidgets
    {
        public static BaseSelectionWidgetController Controller(string tool)
        {
            var prefab = Engine.CreatePrefab(tool + "WidgetController");
            if (tool == "PointNCommitSelection")
            {
                var pointer = prefab.AddComponent<PointerSelectionWidgetController>();
                SerializedData.Set(pointer, "_prefab", Engine.CreatePrefab("PointerSelectionWidget").AddComponent<PointerSelectionWidget>());
                return pointer;
            }
            var controller = prefab.AddComponent<MoveableSelectionWidgetController>();
            SerializedData.Set(controller, "_spawnPoint", SceneTools.Child("SpawnPoint", prefab).transform);
            SerializedData.Set(controller, "_applyButton", SceneTools.Child("ApplyButton", prefab).AddComponent<Interactable>());
            var widget = Engine.CreatePrefab(tool + "Widget");
            widget.AddComponent<Moveable>();
            if (tool == "SphereSelection") widget.AddComponent<SphereCollider>();
            else widget.AddComponent<BoxCollider>();
            var text = SceneTools.Child("GrabMe", widget);
            text.AddComponent<MeshRenderer>();
            text.AddComponent<TMPro.TextMeshPro>();
            SerializedData.Set(controller, "_prefab", widget.AddComponent<MoveableSelectionWidget>());
            return controller;
        }
    }
}
