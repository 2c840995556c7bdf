using System;
using CalriNia.ARES.Runtime.AresBasicHandVisualizer;
using CalriNia.ARES.Systems.HandToolVisualizer;
using CalriNia.ARES.Systems.Tools.HandCapture;
using EPOOutline;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The tracked hands' models as the ARES MRTK profile gives them: its input system's controller visualization names a hand
    /// visualizer prefab per side, 035's rigged hand (RiggedHandObject with the ARESRiggedHandVisualizer that follows the hand's joints,
    /// its outline, its skinned hand mesh, a blank mesh, and the MeshCollisionVisual that shows the collision tab's hand mode on them),
    /// injected from the scene as it is instantiated; and the hand collision visuals' default and contact hand materials (blank).
    /// </summary>
    public static class RiggedHandsProfile
    {
        public static void Build(MixedRealityToolkitConfigurationProfile mrtkProfile, Func<Type, Component> sceneComponent)
        {
            var visualization = ScriptableObject.CreateInstance<MixedRealityControllerVisualizationProfile>();
            visualization.name = "ARES Controller Visualization Profile";
            SerializedData.Set(visualization, "globalLeftHandVisualizer", RiggedHand(Handedness.Left));
            SerializedData.Set(visualization, "globalRightHandVisualizer", RiggedHand(Handedness.Right));
            var input = ScriptableObject.CreateInstance<MixedRealityInputSystemProfile>();
            input.name = "ARES Input System Profile";
            SerializedData.Set(input, "controllerVisualizationProfile", visualization);
            SerializedData.Set(mrtkProfile, "inputSystemProfile", input);
            SerializedData.Set(sceneComponent(typeof(MeshCollisionVisualMediator)), "_defaultMaterialReference", new Material(Shader.Find("Standard")));
            SerializedData.Set(sceneComponent(typeof(MeshCollisionVisualMediator)), "_contactMaterialReference", new Material(Shader.Find("Standard")));
        }

        static GameObject RiggedHand(Handedness side)
        {
            var hand = Engine.CreatePrefab(side + " Rigged Hand");
            hand.AddComponent<ZenAutoInjecter>().ContainerSource = ZenAutoInjecter.ContainerSources.SceneContext;
            var visualizer = hand.AddComponent<ARESRiggedHandVisualizer>();
            visualizer.Handedness = side;
            var mesh = SceneTools.Child("HandMesh", hand).AddComponent<SkinnedMeshRenderer>();
            mesh.sharedMesh = new Mesh { name = "Hand" };
            var rigged = hand.AddComponent<RiggedHandObject>();
            SerializedData.Set(rigged, "_handedness", side);
            SerializedData.Set(rigged, "_skinnedMeshRenderer", mesh);
            SerializedData.Set(rigged, "_aresRiggedHandVisualizer", visualizer);
            SerializedData.Set(rigged, "_outlineComponent", hand.AddComponent<Outlinable>());
            hand.AddComponent<MeshCollisionVisual>();
            return hand;
        }
    }
}
