/*
 * Builds a flexible wire from a cloned source object and stops users from over-stretching it.
 * GenerateWireAsync clears earlier results, refetches sibling components, has WireCloner turn the
 * target into curve settings, builds a mesh from them and spawns physics parts from its vertex
 * groups. It then skins the mesh to those parts and applies mass, drag and elasticity. At play
 * start, parts between each pair of fixed parts are grouped into WireParts, and grab events feed a
 * list that FixedUpdate checks every physics step, force-releasing grabs stretched past the
 * allowed offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.MeshGeneration;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Settings;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Settings.MeshCreation;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UtilityBox;
using Mesh = UnityEngine.Mesh;
using Material = UnityEngine.Material;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Core
{
    [RequireComponent(typeof(WireCloner))]
    [RequireComponent(typeof(WirePhysics))]
    [ExecuteInEditMode]
    public class Wire : MonoBehaviour
    {
        private float lastCachedDistance;
        private List<PhysicsPart> physicsParts;
        private List<WirePart> wireParts;
        /// <summary>
        /// Parts being grabbed right now; initialised inline so grab handlers can add to it at any
        /// time.
        /// </summary>
        private List<PhysicsPart> currentlyManipulatedParts = new List<PhysicsPart>();
        private PhysicsPart physicsPartPrefab;
        private WireCreatorByCurve meshCreator;
        private WirePhysics wirePhysics;
        private BonesAssigner bonesAssigner;
        private CurveWireSettings curveWireSettings;
        private WireCloner wireCloner;
        private SkinnedMeshRenderer targetRenderer;
        private const string PhysicsPartKey = "PhysicPart";

        /// <summary>
        /// The field target serialises the property's backing field, so the settings are edited in
        /// the inspector.
        /// </summary>
        [field: SerializeField] 
        public WireSettings WireSettings { get; set; }
        public event Action Destroyed;

        private void Start()
        {
            FetchComponents();
            physicsParts = wirePhysics.SpawnedParts;
            // With no spawned parts nothing is grouped or subscribed, so FixedUpdate only ever
            // sees an empty list.
            if (physicsParts == null)
            {
                return;
            }
            
            FillWireParts();
            
            foreach (var part in physicsParts)
            {
                part.ObjectManipulator.OnManipulationStarted.AddListener(PhysicsPartOnGrabStart);
                part.ObjectManipulator.OnManipulationEnded.AddListener(PhysicsPartOnGrabEnded);
            }
        }
        
        private void OnDestroy()
        {
            InvokeDestroyed();
        }

        public async Task<(bool success, GameObject resultingWire)> GenerateWireAsync(WireSettings wireSettings)
        {
            WireSettings = wireSettings;
            return await GenerateWireAsync();
        }
        
        [ContextMenu("Generate Wire")]
        public async Task<(bool success, GameObject resultingWire)> GenerateWireAsync()
        {
            try
            {
                // Checked before Clear, so a missing target leaves the previous wire in place; the
                // exception is caught below, logged, and returned as (false, null).
                if (WireSettings.targetGameObject == null)
                {
                    throw new System.Exception("Please set the `targetGameObject` property to the wire you want to clone");
                }
                await Clear();
                // Clear nulls wireCloner and wirePhysics, so they must be fetched again before the
                // shape is built.
                FetchComponents();
                Mesh mesh = await CreateBaseShapeAsync();
                ProceedPhysicsAndBones(mesh);
                // Placement is reset only after skinning, so the bind poses were computed with the
                // transform as it stood before the reset.
                transform.position = Vector3.zero;
                transform.rotation = Quaternion.Euler(Vector3.zero);
            }
            catch (System.Exception e)
            {
                Debug.LogError("Error occurred, when generating flexible parts: " + e, this);
                return (false, null);
            }
            return (true, gameObject);
        }
        
        private async Task Clear()
        {
            // Parts are cleared through WirePhysics before its reference is dropped below, since
            // afterwards no handle to them remains.
            if (wirePhysics != null)
            {
                await wirePhysics.Clear();
            }
            
            physicsParts?.Clear();
            wireParts?.Clear();
            
            meshCreator = null;
            wirePhysics = null;
            bonesAssigner = null;
            wireCloner = null;
            curveWireSettings = null;
            if (targetRenderer != null)
            {
                // The mesh is emptied before its renderer is removed; DestroyImmediate removes it
                // at once, which also works in edit mode.
                targetRenderer.sharedMesh.Clear();
                DestroyImmediate(targetRenderer);
            }
        }

        private void FetchComponents()
        {
            physicsPartPrefab = Resources.Load<PhysicsPart>(PhysicsPartKey);
            wireCloner = GetComponent<WireCloner>();
            wirePhysics = GetComponent<WirePhysics>();
        }

        private async Task<Mesh> CreateBaseShapeAsync()
        {
            // Cloning yields the curve settings every later step reads; SyncSettings changes them
            // before WireCreatorByCurve is built, so the mesh uses the synced values.
            curveWireSettings = await wireCloner.CloneAsync(WireSettings.targetGameObject, WireSettings.typeOfWire, WireSettings.smoothnessFactor);
            SyncSettings();
            meshCreator = new WireCreatorByCurve(curveWireSettings);
            
            Mesh mesh = meshCreator.CreateMesh();
            // Parts come from the same vertex groups the mesh was built with, and SpawnedParts is
            // read only after generation.
            wirePhysics.GenerateParts(curveWireSettings.Diameter, meshCreator.GetVertexGroups(), physicsPartPrefab);
            physicsParts = wirePhysics.SpawnedParts;
            return mesh;
        }

        private void SyncSettings()
        {
            // Diameter is read before any setter runs, so the thickness factor scales the cloned
            // value: 0.01 with factor 1.5 becomes 0.015.
            var initialDiameter = curveWireSettings.Diameter;
            curveWireSettings.SetVerticesPerSegment(WireSettings.wireVerticesPerSegment);
            curveWireSettings.SetDiameter(initialDiameter * WireSettings.thicknessFactor);
        }

        private void ProceedPhysicsAndBones(Mesh mesh)
        {
            var vertexGroups = meshCreator.GetVertexGroups();
            // This Select is lazy; BonesAssigner lists it at construction, so the bone order is
            // physicsParts order at that moment.
            var transforms = physicsParts.Select(p => p.transform);
            var targetMaterial = wireCloner.GetTargetMaterial;
            bonesAssigner = new BonesAssigner(gameObject, mesh, targetMaterial, vertexGroups, transforms, wirePhysics.CurrentDensity); 
            targetRenderer = bonesAssigner.AssignMeshToBones();
            
            wirePhysics.SetRigidbodyMass(WireSettings.massOfWire);
            wirePhysics.SetDrag(WireSettings.drag);

            if (WireSettings.elastic)
            {
                wirePhysics.MakeMoreElastic();
            }
            else
            {
                wirePhysics.MakeLessElastic();
            }
        }
        
        /// <summary>
        /// Fills the <see cref="wireParts"/> collection.
        /// </summary>
        private void FillWireParts()
        {
            wireParts = new List<WirePart>();
            var fixedParts = physicsParts.Where(p => p.IsFixed).Select(p => p).ToList();
            
            // Each neighbouring pair of fixed parts bounds one WirePart, both ends included. Fixed
            // parts at indices 0, 5 and 9 give spans 0–5 (6 parts) and 5–9 (5 parts), so an inner
            // fixed part belongs to two spans. Fewer than two fixed parts yield no WirePart.
            for (int i = 0; i < fixedParts.Count - 1; i++)
            {
                var begPart = physicsParts.IndexOf(fixedParts[i]);
                var endPart = physicsParts.IndexOf(fixedParts[i + 1]);
                var partsCount = endPart - begPart + 1;
                
                var wirePart = new WirePart(
                    physicsParts.GetRange(begPart, partsCount),
                    begPart,
                    endPart,
                    WireSettings.maxDistanceOffset);
                wireParts.Add(wirePart);
            }
        }

        private WirePart GetTargetWirePart(PhysicsPart grabbedPart)
        {
            // IndexOf gives -1 for a part not in the list; the first WirePart that accepts the
            // index is returned, or null when none does.
            var index = physicsParts.IndexOf(grabbedPart);
            foreach (var wirePart in wireParts)
            {
                if (wirePart.IsMatch(index))
                {
                    return wirePart;
                }
            }
            return null;
        }

        private void PhysicsPartOnGrabStart(ManipulationEventData eventData)
        {
            var part = eventData.ManipulationSource.GetComponent<PhysicsPart>();
            // A part outside every span still enters the list, but no length is cached and
            // FixedUpdate never releases it.
            GetTargetWirePart(part)?.CacheLength();
            currentlyManipulatedParts.Add(part);
        }
        
        private void PhysicsPartOnGrabEnded(ManipulationEventData eventData)
        {
            var part = eventData.ManipulationSource.GetComponent<PhysicsPart>();
            CleanUpAfterManipulation(part);
        }
        
        private void FixedUpdate()
        {
            // Walks backwards because CleanUpAfterManipulation removes entries from this list
            // inside the loop.
            for (var i = currentlyManipulatedParts.Count - 1; i >= 0; i--)
            {
                var physicsPart = currentlyManipulatedParts[i];
                var targetWirePart = GetTargetWirePart(physicsPart);
                if (targetWirePart != null && targetWirePart.IsStretchedTooMuch(WireSettings.maxDistanceOffset))
                {
                    physicsPart.ObjectManipulator.ForceEndManipulation();
                    // The part is removed here directly rather than left to the grab-ended
                    // handler.
                    CleanUpAfterManipulation(physicsPart);
                    Debug.Log("Force-released a Flexible Part - max distance offset reached.");
                }
            }
        }

        /// <summary>
        /// Removes a manipulated part from the <see cref="currentlyManipulatedParts"/> list and clears values.
        /// </summary>
        /// <param name="manipulatedPart">Part to clean up.</param>
        private void CleanUpAfterManipulation(PhysicsPart manipulatedPart)
        {
            currentlyManipulatedParts.RemoveIfExist(manipulatedPart);
        }
        
        /// <summary>
        /// Virtual so a subclass can change how Destroyed is raised; OnDestroy is its caller here.
        /// </summary>
        protected virtual void InvokeDestroyed()
        {
            Destroyed?.Invoke();
        }
    }
}
