/*
 * Keeps a preview mesh tied to the index fingertip of one chosen hand, and lets UI events
 * recolour, resize and toggle it. Awake subscribes to four preview UI events and, except on a
 * dedicated server, requests the left and right index-tip joint transforms. While the tool is
 * enabled, hand detection and loss events and StartInteraction update the listed hands and the
 * chosen hand, and each such change calls ResetPreviewLoc to snap the mesh to that fingertip.
 * Update moves the target to the fingertip every frame and hides the mesh when no hand is listed,
 * when the preview is toggled off, or when the mesh lies outside the CamHeightData box.
 */
#region

using System.Collections.Generic;
using _Absorber.Core.Events.AbsorberUI;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.Tools;
using _Absorber.MRTK2App.Interactables.Utility;
using Cysharp.Threading.Tasks;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Unity.Netcode;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;

#endregion

namespace _Absorber.App.Tools
{
    public class PreviewTool : AbsorberTool, IMixedRealitySourceStateHandler
    {
        [SerializeField] private MeshRenderer mesh;

        [SerializeField] private GameObject target;

        [SerializeField] private Vector3 basePreviewSize;

        /// <summary>
        /// Hands currently seen by the input system. One is added on enable and whenever a source
        /// with handedness is detected, and it is removed when lost; an empty list hides the mesh
        /// in Update.
        /// </summary>
        [SerializeField] private List<Handedness> _possibleHands = new();

        /// <summary>
        /// Right selects the right index tip; None and Left both select the left one.
        /// </summary>
        private Handedness _usedHand = Handedness.None;

        private Transform _leftIndex;

        private Transform _rightIndex;

        /// <summary>
        /// Set by PreviewToggleOff and cleared by PreviewToggleOn; while it is set, the mesh is
        /// neither moved nor rendered.
        /// </summary>
        private bool forceOff;

        public MeshRenderer Mesh => mesh;
        
        private void Awake() {
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.PreviewColorUpdated, SetPreviewColor);
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.PreviewSizeUpdated, SetPreviewPointSize);
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.PreviewToggleOn, TogglePreview);
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.PreviewToggleOff, ToggleOff);

            // A dedicated server keeps the UI subscriptions above but never requests joint
            // transforms.
            if (PlatformUtils.IsDedicatedServer) {
                return;
            }
            // Joint transforms are requested once here; Update and ResetPreviewLoc read them
            // whenever a hand is listed.
            _leftIndex = CoreServices.GetInputSystemDataProvider<IMixedRealityHandJointService>()
                .RequestJointTransform(TrackedHandJoint.IndexTip, Handedness.Left);
            _rightIndex = CoreServices.GetInputSystemDataProvider<IMixedRealityHandJointService>()
                .RequestJointTransform(TrackedHandJoint.IndexTip, Handedness.Right);
        }
        private void OnEnable() {
            if (PlatformUtils.IsDedicatedServer) {
                return;
            }
            // Registering here lets OnSourceDetected and OnSourceLost be called; OnDisable undoes
            // it.
            CoreServices.InputSystem?.RegisterHandler<IMixedRealitySourceStateHandler>(this);
            
            StartInteraction += ForceHandUsage;

            // Takes the first already-detected hand with handedness, so a hand that is tracked
            // before the tool enables is used right away.
            var handController = CoreServices.InputSystem?.DetectedControllers
                .Where(x => x is IMixedRealityHand && x.ControllerHandedness != Handedness.None)
                .FirstOrDefault() as IMixedRealityHand;
            if (handController != null) {
                _possibleHands.Add(handController.ControllerHandedness);
                _usedHand = handController.ControllerHandedness;
            }

            ResetPreviewLoc();
        }

        private void OnDisable() {
            if (PlatformUtils.IsDedicatedServer) {
                return;
            }
            CoreServices.InputSystem?.UnregisterHandler<IMixedRealitySourceStateHandler>(this);

            StartInteraction -= ForceHandUsage;

            // Only the list is cleared; _usedHand keeps its last value until a new hand is picked.
            _possibleHands.Clear();
        }

        private void ResetPreviewLoc()
        {
            // With no listed hand, or while forced off, the mesh keeps its current position.
            if (_possibleHands.Count > 0 && !forceOff)
            {
                mesh.transform.position = _usedHand == Handedness.Right ? _rightIndex.position : _leftIndex.position;
            }
        }

        public override UniversalMapLocatable GetMapLocatable()
        {
            return null;
        }

        public void OnSourceDetected(SourceStateEventData eventData)
        {
            // If this is a new controller add it to our possible inputs
            if (eventData.Controller.ControllerHandedness != Handedness.None)
            {
                _possibleHands.Add(eventData.Controller.ControllerHandedness);
            }
            
            // Only the first detection while no hand is chosen sets the hand. For example, if Left
            // is detected and then Right, Left stays in use.
            if (_usedHand == Handedness.None)
            {
                _usedHand = eventData.Controller.ControllerHandedness;
                
                ResetPreviewLoc();
            }
        }

        public void OnSourceLost(SourceStateEventData eventData)
        {
            if (_possibleHands.Contains(eventData.Controller.ControllerHandedness))
            {
                _possibleHands.Remove(eventData.Controller.ControllerHandedness);
            }

            // The first remaining listed hand takes over, e.g. losing Left from [Left, Right]
            // switches to Right. With an empty list _usedHand is left unchanged, but Update then
            // hides the mesh.
            if (_possibleHands.Count >= 1)
            {
                _usedHand = _possibleHands[0];

                ResetPreviewLoc();
            }
        }

        public override void Relocate(Location location)
        {
            // Intentionally empty
        }

        public override void Relocate(Vector3 position)
        {
            // Intentionally empty
        }

        /// <summary>
        /// Subscribed to StartInteraction in OnEnable; converts the XR Hands handedness to MRTK's
        /// before snapping the mesh.
        /// </summary>
        public void ForceHandUsage(UnityEngine.XR.Hands.Handedness newHand)
        {
            _usedHand = newHand.ToMrtkHandedness();
            ResetPreviewLoc();
        }

        private void ToggleOff(AbsorberUIEventData eventData) {
            forceOff = true;
        }
        
        private void TogglePreview(AbsorberUIEventData eventData) {
            forceOff = false;
        }

        private void Update()
        {
            if (_possibleHands.Count > 0 && !forceOff)
            {
                // Each frame only target follows the fingertip; mesh moves only through
                // ResetPreviewLoc.
                target.transform.position = _usedHand == Handedness.Right
                    ? _rightIndex.position
                    : _leftIndex.position;

                // The mesh renders only while its own position is inside the CamHeightData box.
                mesh.forceRenderingOff = !CamHeightData.Instance.IsPositionInBox(mesh.transform.position);
            }
            else
            {
                mesh.forceRenderingOff = true;
            }
        }

        private void SetPreviewColor(AbsorberUIEventData eventData)
        {
            // An event of the wrong type or with a non-Color payload is ignored.
            if (eventData.Type != EventUIType.PreviewColorUpdated) return;
            if (eventData.Data is not Color color) return;
            UpdateColor(color);
        }
        
        private void SetPreviewPointSize(AbsorberUIEventData eventData)
        {
            if (eventData.Type != EventUIType.PreviewSizeUpdated) return;
            if (eventData.Data is not float pointSize) return;
            UpdateSize(pointSize);
        }
        
        public void UpdateColor(Color color) {
            // A fresh block replaces any block already on the renderer, so _Color is the only
            // property it overrides.
            var properties = new MaterialPropertyBlock();
            properties.SetColor("_Color", color); 
            Mesh.SetPropertyBlock(properties);
        }

        public void UpdateSize(float size) {
            // Scale is base × (size + 1). Size 0 gives the base size, and size 2 with a base of
            // 0.01 on each axis gives 0.03.
            Mesh.transform.localScale = basePreviewSize * size + basePreviewSize;
        }
    }
}
