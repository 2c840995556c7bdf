using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders;
using CalriNia.ARES.Systems.ObjectInteraction.CompareTool;
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The compare tool as its art holds it: the comparing panel (the tools window's compare tab, made by the scene's factory) with its
    /// controls bound to the tool's view models (picking model A and model B, their names, the pick way's toggle; the X, Y and Z axis
    /// buttons, the two resets, the box, A-to-B and revert toggles), and the comparison box the tool spawns around the two models: its
    /// handle (a bounds control, the slab the axis configuration scales and the box moves along the axis) holding the clipping frame
    /// the configuration turns, whose base plane (clipping model A) faces the frame's x axis and whose comparand plane (model B) the
    /// other way.
    /// </summary>
    public static class CompareToolScene
    {
        public static void Build()
        {
            var installer = (SceneMonoInstaller)Object.FindObjectOfType(typeof(SceneMonoInstaller), true);
            var panel = installer.ComparingPanelPrefab.gameObject;
            var selection = StackingPanelScene.PickButtons(panel, typeof(ComparingSelectionViewModel),
                (int)ComparingSelectionType.Hierarchy, (int)ComparingSelectionType.PointAndCommit);
            foreach (var name in new[] { "BaseObjectNameTxt", "StackedObjectNameTxt" })
            {
                var text = SceneTools.Child(name, selection);
                text.AddComponent<TMPro.TextMeshProUGUI>();
                SerializedData.Set(text.AddComponent<TextMeshProBinder>(), "_bindingPath", GuiPrefabs.Path(typeof(ComparingSelectionViewModel), name));
            }
            var comparing = GuiPrefabs.CommandButtons(panel, typeof(ComparingViewModel),
                "XAxisCommand", "YAxisCommand", "ZAxisCommand", "ResetComparingCommand", "ResetOptionsCommand");
            foreach (var flag in new[] { "EnableBoundBoxCommand", "EnableAtoBMode", "IsRevert" })
            {
                var toggle = SceneTools.Child(flag, comparing);
                toggle.AddComponent<Interactable>().NumOfDimensions = 2;
                toggle.AddComponent<AresToggleBinder>().BindingPath = GuiPrefabs.Path(typeof(ComparingViewModel), flag);
            }

            var box = installer.ComparingBoxPrefab;
            var handle = SceneTools.Child("BaseMovement", box.gameObject);
            var frame = SceneTools.Child("BaseClipping", handle);
            SerializedData.Set(box, "_baseMovement", handle.transform);
            SerializedData.Set(box, "_baseClipping", frame.transform);
            SerializedData.Set(box, "_boundingBox", handle.AddComponent<BoundsControl>());
            // A plane's normal is its up: turned about z, the base plane's faces the frame's x axis, the comparand plane's its opposite.
            foreach (var (plane, turn) in new[] { ("_baseClippingPlane", -90f), ("_comparandClippingPlane", 90f) })
            {
                var clipping = SceneTools.Child(plane, frame);
                clipping.transform.localEulerAngles = new Vector3(0, 0, turn);
                SerializedData.Set(box, plane, clipping.AddComponent<ComparingClippingPlane>());
            }
        }
    }
}
