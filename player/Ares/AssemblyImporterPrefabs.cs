using System;
using System.Linq;
using CalriNia.Assembly.Attachments;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.InputFeatures;
using CalriNia.Assembly.ModularSystem.StepVariants;
using CalriNia.Assembly.ToolTips;
using CalriNia.Assembly.Utilities;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace CalriNia.Player.Ares
{
    /// <summary>
    /// The prefabs 004's AssemblyImporter names, as the Assembly Extension prefab holds them: the marker collider a part's
    /// collision detector places on it and on its target (a kinematic trigger box reporting contacts), the part tooltip, the
    /// table lock button and the training variants of the work steps (their confirm buttons wired in training), with blank art.
    /// </summary>
    public static class AssemblyImporterPrefabs
    {
        public static void Build(AssemblyImporter importer)
        {
            var collider = Engine.CreatePrefab("AttachableCollider");
            collider.AddComponent<BoxCollider>().isTrigger = true;
            var body = collider.AddComponent<Rigidbody>();
            body.isKinematic = true;
            body.useGravity = false;
            collider.AddComponent<AttachableCollider>();
            SerializedData.Set(importer, "_colliderPrefab", collider);

            SerializedData.Set(importer, "_toolTipPrefab", ToolTip(Engine.CreatePrefab("ToolTip")).gameObject);

            var tableLock = Engine.CreatePrefab("TablePinButton");
            tableLock.AddComponent<Interactable>();
            SerializedData.Set(importer, "_tableLockPrefab", tableLock);

            SerializedData.Set(importer, "_snapSpotPrefab", Step(typeof(SnapSpot)));
            SerializedData.Set(importer, "_visualCheckPrefab", Step(typeof(VisualCheck)));
            SerializedData.Set(importer, "_scanCodePrefab", Step(typeof(ScanSpot)));
            SerializedData.Set(importer, "_wipePrefab", Step(typeof(WipeArea)));
            SerializedData.Set(importer, "_mediaInfoPrefab", Step(typeof(MediaInfo)));
            SerializedData.Set(importer, "_kinematicInteractionPrefab", Step(typeof(KinematicInteraction)));
        }

        /// <summary>A step's training prefab: the step, its inspector's parts on children.</summary>
        static GameObject Step(Type stepType)
        {
            var prefab = Engine.CreatePrefab(stepType.Name);
            var step = prefab.AddComponent(stepType);
            SerializedData.Set(step, "_isInTrainingMode", true);
            GuiScene.Fill(step, prefab, 1);
            // The part a step belongs to, with its grabber, and the step's tooltip are handed over as the step is made: the prefab
            // holds none of them.
            foreach (var handedOver in prefab.GetComponentsInChildren<Component>(true)
                         .Where(c => c.gameObject != prefab && (c is IdentifiableBehaviour || c is ToolTipHandler || c is CustomGrabber)).ToList())
                if (handedOver != null) UnityEngine.Object.DestroyImmediate(handedOver.gameObject);
            return prefab;
        }

        /// <summary>A tooltip: the MRTK tooltip with its connector and background, and 004's handler.</summary>
        static ToolTipHandler ToolTip(GameObject toolTip)
        {
            toolTip.AddComponent<ToolTip>();
            toolTip.AddComponent<ToolTipConnector>();
            var background = Child("Background", toolTip).AddComponent<MeshRenderer>();
            background.sharedMaterial = new Material(Shader.Find("Standard"));
            toolTip.AddComponent<ToolTipBackgroundMesh>().BackgroundRenderer = background;
            return toolTip.AddComponent<ToolTipHandler>();
        }

        static GameObject Child(string name, GameObject parent)
        {
            var child = new GameObject(name);
            child.transform.SetParent(parent.transform, false);
            return child;
        }
    }
}
