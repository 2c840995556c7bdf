/*
 * Shows a bounding-box mesh around a map locatable and swaps its material to reflect hover, grab
 * and pointer-over state. Awake records whether the box starts with no parent. InitBoundingBox
 * then reparents and sizes the box from the render model, and ties material switches to the
 * locatable's Hover, Select and MoveUpdate events. Pointer enter and exit switch to the UI-hover
 * material or back to the hover material, but only while not grabbed. The event-driven switches
 * set and clear _isGrabbed. KillableDestroy undoes the layout: it parks a parentless box far away,
 * or restores the recorded local transform of a parented one.
 */
using System;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Infrastructure.AbsorberApp.Model;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;
using UnityEngine.EventSystems;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components {
    [AbsLog]
    public class LocatableBoundingBox : MonoBehaviour, IKillableComponent, IPointerEnterHandler,
        IPointerExitHandler {
        [SerializeField] private GameObject boundingBox;
        [SerializeField] private Material materialHover;
        [SerializeField] private Material materialGrab;
        [SerializeField] private Material materialUIHover;
        [SerializeField] private MeshRenderer meshRenderer;

        /// <summary>
        /// True when the box had no parent at Awake. Such a box is detached and parked on kill
        /// instead of being restored.
        /// </summary>
        private bool _isRootPooled;
        private Vector3 _defaultPos;
        private Quaternion _defaultRot;
        private Vector3 _defaultScale;

        private void Awake() {
            _isRootPooled = boundingBox.transform.parent == null;

            if (_isRootPooled) {
                return;
            }
            // Defaults are captured only for a parented box, so KillableDestroy can put it back
            // where it started.
            boundingBox.transform.GetLocalPositionAndRotation(out _defaultPos, out _defaultRot);
            _defaultScale = boundingBox.transform.localScale;
        }

        /// <summary>
        /// Local-space bounds whose center is the model's DefaultBounds center and whose size
        /// equals the applied scale. They stay default until InitBoundingBox runs with autoFormat,
        /// and are reset on kill.
        /// </summary>
        public Bounds Bounds { get; private set; }

        public void InitBoundingBox(UniversalMapLocatable universalMapLocatable, bool autoFormat = true) {
            if (autoFormat) {
                AbsorberModel model = universalMapLocatable.RenderModel;
                // With no render model the box sits at the container origin with unit scale, so
                // Bounds becomes center (0,0,0), size (1,1,1).
                Bounds bounds = model != null ? model.DefaultBounds : default;
                Vector3 scale = model == null ? Vector3.one : model.DefaultScaleBounds;

                var t = boundingBox.transform;
                // Reparenting before setting the local transform makes the center and scale
                // relative to the render container.
                t.parent = universalMapLocatable.RenderContainer.transform;
                t.SetLocalPositionAndRotation(bounds.center, Quaternion.identity);
                t.localScale = scale;

                Bounds = new Bounds(bounds.center, scale);
            }

            // These subscriptions are made on every call, whether or not autoFormat is set.
            // MoveUpdate also switches back to the hover material and clears the grabbed flag.
            universalMapLocatable.EventHandler.SubscribeToEvent(EventType.Hover, SwitchToHoverMaterial);
            universalMapLocatable.EventHandler.SubscribeToEvent(EventType.Select, SwitchToGrabMaterial);
            universalMapLocatable.EventHandler.SubscribeToEvent(EventType.MoveUpdate, SwitchToHoverMaterial);
        }

        private void SwitchToHoverMaterial(object metadata = null) {
            meshRenderer.sharedMaterial = materialHover;
            _isGrabbed = false;
        }

        private void SwitchToUIHoverMaterial() {
            meshRenderer.sharedMaterial = materialUIHover;
        }

        private void SwitchToGrabMaterial(object metadata = null) {
            meshRenderer.sharedMaterial = materialGrab;
            _isGrabbed = true;
        }

        void IKillableComponent.KillableDestroy() {
            Bounds = default;
            if (_isRootPooled) {
                var t = boundingBox.transform;
                t.parent = null;
                // With no parent, local equals world, so the box is parked at (1000,1000,1000) in
                // world space.
                t.SetLocalPositionAndRotation(Vector3.one * 1000, Quaternion.identity);
                t.localScale = Vector3.one;
                return;
            }
            boundingBox.transform.SetLocalPositionAndRotation(_defaultPos, _defaultRot);
            boundingBox.transform.localScale = _defaultScale;
            meshRenderer.sharedMaterial = materialHover;
        }

        /// <summary>
        /// Set by the Select-driven grab switch and cleared by the hover switch. While it is true,
        /// pointer events leave the grab material in place.
        /// </summary>
        private bool _isGrabbed;

        public void OnPointerEnter(PointerEventData eventData) {
            if (_isGrabbed) {
                return;
            }
            SwitchToUIHoverMaterial();
        }

        public void OnPointerExit(PointerEventData eventData) {
            if (_isGrabbed) {
                return;
            }
            SwitchToHoverMaterial();
        }
    }
}
