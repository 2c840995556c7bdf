using CalriNia.Assembly.Core;
using CalriNia.Assembly.ModularSystem.Core;
using CalriNia.Assembly.ModularSystem.StepVariants;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The Admin mode's work-step prefabs of 004's ModularSystemStepSpawner, with the parts each step class reads as the author places
    /// it (blank art): the delete button (the media step, whose panel comes with its file, has none), the target its tooltip points at,
    /// the visual check's label tooltip with its background and icon, the kinematic step's hint tooltip.
    /// </summary>
    public static class AssemblyStepPrefabs
    {
        public static void Build(ModularSystemStepSpawner spawner)
        {
            SerializedData.Set(spawner, "_snapSpotPrefab", Prefab<SnapSpot>(step => step.ToolTipTarget = Part("ToolTipTarget", step)));
            SerializedData.Set(spawner, "_visualCheckPrefab", Prefab<VisualCheck>(step =>
            {
                step.ToolTipTarget = Part("ToolTipTarget", step);
                SerializedData.Set(step, "<LabelToolTip>k__BackingField", Part("LabelToolTip", step).AddComponent<ToolTip>());
                SerializedData.Set(step, "<TipBackgroundTransform>k__BackingField", Part("TipBackground", step).transform);
                var icon = Part("Icon", step);
                icon.AddComponent<MeshFilter>().sharedMesh = new Mesh();
                SerializedData.Set(step, "<IconTransform>k__BackingField", icon.transform);
            }));
            SerializedData.Set(spawner, "_scanCodePrefab", Prefab<ScanSpot>(step => step.ToolTipTarget = Part("ToolTipTarget", step)));
            SerializedData.Set(spawner, "_wipePrefab", Prefab<WipeArea>(step => step.ToolTipTarget = Part("ToolTipTarget", step)));
            SerializedData.Set(spawner, "_mediaInfoPrefab", Engine.CreatePrefab(nameof(MediaInfo)).AddComponent<MediaInfo>());
            SerializedData.Set(spawner, "_kinematicInteractionPrefab", Prefab<KinematicInteraction>(step =>
            {
                var hint = Part("InteractionHintToolTip", step);
                hint.AddComponent<ToolTipConnector>();
                SerializedData.Set(step, "_interactionHintToolTip", hint.AddComponent<ToolTip>());
            }));
        }

        /// <summary>A step's prefab with its delete button and its parts.</summary>
        static T Prefab<T>(System.Action<T> parts) where T : Step
        {
            var step = Engine.CreatePrefab(typeof(T).Name).AddComponent<T>();
            SerializedData.Set(step, "_deleteButton", Part("DeleteButton", step).AddComponent<Interactable>());
            parts(step);
            return step;
        }

        static GameObject Part(string name, Component step) => SceneTools.Child(name, step.gameObject);
    }
}
