/*
 * Erases tagged drawings on a pointer press. It gathers colliders in a small sphere at the pointer
 * and keeps those whose parent UniversalMapLocatable has a "tag" metadata string listed in
 * TagsToDelete. It then asks the MapLocatableManager to destroy the match nearest the pressing
 * hand's index fingertip. The tool registers as a global handler with the MRTK input system while
 * enabled, so it receives presses wherever the pointer is focused.
 */
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Singleton;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Managers.MapLocatables;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.MRTK2App.Tools
{
    public class EraserTool : MonoBehaviour, IMixedRealityPointerHandler
    {
        /// <summary>
        /// Radius of the overlap sphere around the pointer position, in world units.
        /// </summary>
        [SerializeField] private float eraserDistance = 0.1f;
        private readonly List<string> TagsToDelete = new() { "drawing" };
        [SerializeField] private UnityEvent pointerDown;
        [SerializeField] private ParticleSystem particle;
        [SerializeField] private AudioSource onPointerDownClip;
        private Transform _leftIndex;
        private Transform _rightIndex;

        private void Awake()
        {
            // On a dedicated server the fingertip transforms are never requested and stay unset.
            if (PlatformUtils.IsDedicatedServer)
                return;

            _leftIndex = CoreServices.GetInputSystemDataProvider<IMixedRealityHandJointService>()
                .RequestJointTransform(TrackedHandJoint.IndexTip, Handedness.Left);
            _rightIndex = CoreServices.GetInputSystemDataProvider<IMixedRealityHandJointService>()
                .RequestJointTransform(TrackedHandJoint.IndexTip, Handedness.Right);
        }

        private void OnEnable()
        {
            CoreServices.InputSystem?.RegisterHandler<IMixedRealityPointerHandler>(this);
        }

        private void OnDisable()
        {
            CoreServices.InputSystem?.UnregisterHandler<IMixedRealityPointerHandler>(this);
        }

        public void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
        }

        public void OnPointerDown(MixedRealityPointerEventData eventData)
        {
            // The sphere is centred on the pointer, but the sort distance is measured from the
            // fingertip of the pressing hand when its handedness is Left or Right.
            var hits = Physics.OverlapSphere(eventData.Pointer.Position, eraserDistance);
            var center = eventData.Pointer.Position;
            if (eventData.Handedness == Handedness.Left)
                center = _leftIndex.position;
            if (eventData.Handedness == Handedness.Right)
                center = _rightIndex.position;
            var deletableObjects = hits.Select(x => new
                {
                    col = x,
                    owner = x.GetComponentInParent<UniversalMapLocatable>()
                })
                .Where(item => item.owner != null && item.owner.metadata.TryGetValue("tag", out var tag) &&
                               tag is string tagName && TagsToDelete.Contains(tagName))
                .OrderBy(item => (item.col.ClosestPoint(center) - center).magnitude)
                .ToList();
            // If nothing in range has a matching tag, no event fires, no effect plays and nothing
            // is deleted.
            if (deletableObjects.Count == 0)
                return;
            pointerDown?.Invoke();
            ParticleEffect(center);
            // Only the closest owner is destroyed per press; any other matches in the sphere are
            // left in place.
            MonoBehaviourSingleton<MapLocatableManager>.Instance.DestroyMapLocatable(deletableObjects.First().owner);
        }

        public void OnPointerDragged(MixedRealityPointerEventData eventData)
        {
        }

        public void OnPointerUp(MixedRealityPointerEventData eventData)
        {
        }

        /// <summary>
        /// If no particle system is assigned the effect is skipped; otherwise it is moved to the
        /// erase point and played.
        /// </summary>
        private void ParticleEffect(Vector3 position)
        {
            if (particle != null)
            {
                particle.gameObject.transform.position = position;
                particle.Play();
            }
        }
    }
}
