using System;
using CalriNia.VeldeLin.Definitions.MRTK.BoundingBox;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.Events;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The manipulation tools' widgets as their art holds them: ARES's moveables widget of the tool (translation, rotation, scale)
    /// with its handles, grabbable colliders: an axis handle a unit up the widget that moves itself, and the centre handle, which
    /// carries the whole widget (the scale widget's scales itself); grabbing a handle starts the widget's manipulation on it and
    /// letting go ends it (the art's persistent calls).
    /// </summary>
    public static class ManipulationWidgets
    {
        public static BaseManipulationWidget Widget(string tool)
        {
            var prefab = Engine.CreatePrefab(tool + "Widget");
            var kind = tool == "MoveTool" ? "Translation" : tool == "RotateTool" ? "Rotation" : "Scale";
            var widget = (BaseManipulationWidget)prefab.AddComponent(AresConfigurations.ScriptType("CalriNia.ARES.Systems.ObjectInteraction.Manipulation.Moveable" + kind + "Widget"));
            foreach (var axis in new[] { "X", "Y", "Z", "Center" })
            {
                var handle = SceneTools.Child(axis, prefab).AddComponent<Moveable>();
                handle.gameObject.AddComponent<BoxCollider>();
                handle.HostTransform = axis == "Center" && kind != "Scale" ? prefab.transform : handle.transform;
                if (axis != "Center") handle.transform.localPosition = Vector3.up;
                UnityEventTools.AddVoidPersistentListener(handle.OnManipulationStarted, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), widget, "Start" + axis));
                UnityEventTools.AddVoidPersistentListener(handle.OnManipulationEnded, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), widget, "End"));
                SerializedData.Set(widget, "_" + axis.ToLowerInvariant(), handle);
            }
            return widget;
        }
    }
}
