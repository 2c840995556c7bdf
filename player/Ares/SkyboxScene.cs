using System;
using System.Collections.Generic;
using CalriNia.ARES.Runtime.Skybox;
using CalriNia.ARES.Systems.ApplicationSettings;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The scene's VR surrounding (035 SkyboxMediator): its three built-in skybox materials and the custom one (last), and the
    /// skybox ground, a floor with its material and the floor colour palette, inactive until the mediator shows it for an
    /// OpenXR remote device. The materials are blank (no skybox art).
    /// </summary>
    public static class SkyboxScene
    {
        static readonly Color[] FloorColors = { new Color(0.2f, 0.2f, 0.2f), Color.gray, Color.white, new Color(0.1f, 0.2f, 0.4f) };

        public static void Build(GameObject sceneRoot, Func<Type, Component> sceneComponent)
        {
            var mediator = sceneComponent(typeof(SkyboxMediator));
            var materials = new Material[4];
            for (int i = 0; i < materials.Length; i++)
                materials[i] = new Material(Shader.Find("Skybox/Panoramic")) { name = i < 3 ? "Skybox " + (i + 1) : "CustomSkybox" };
            SerializedData.Set(mediator, "_skyboxMaterials", materials);

            var ground = new GameObject("SkyboxGround");
            ground.SetActive(false);
            ground.transform.SetParent(sceneRoot.transform, false);
            ground.AddComponent<MeshFilter>();
            ground.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Universal Render Pipeline/Unlit")) { name = "GroundGrid" };
            var palette = ground.AddComponent<FloorColorSelectorHandler>();
            SerializedData.Set(palette, "_colors", new List<Color>(FloorColors));
            var skyboxGround = ground.AddComponent<SkyboxGround>();
            SerializedData.Set(skyboxGround, "_colorSelectorHandler", palette);
            SerializedData.Set(mediator, "_skyboxGround", skyboxGround);
        }
    }
}
