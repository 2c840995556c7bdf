// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.ObjectManipulator: one pointer grabbing the object moves the host transform
// with the pointer (constraints applied); a second pointer scales and rotates about the pointers' centre. Raises the manipulation and
// hover events. Input comes only from raised pointer events.
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class ObjectManipulator : MonoBehaviour, IMixedRealityPointerHandler, IMixedRealityFocusChangedHandler, IMixedRealitySourceStateHandler
    {
        public enum RotateInOneHandType
        {
            RotateAboutObjectCenter,
            RotateAboutGrabPoint,
        }

        /// <summary>
        /// No release behaviour field exists and nothing here reads these flags, so release leaves
        /// any Rigidbody as it is; MRTK's ObjectManipulator can hand the pointer's velocity and
        /// angular velocity to the Rigidbody on release.
        /// </summary>
        public enum ReleaseBehaviorType
        {
            KeepVelocity = 1 << 0,
            KeepAngularVelocity = 1 << 1,
        }

        [SerializeField]
        private Transform hostTransform = null;

        [SerializeField]
        private ManipulationHandFlags manipulationType = ManipulationHandFlags.OneHanded | ManipulationHandFlags.TwoHanded;

        /// <summary>
        /// allowFarManipulation is never read here, so far pointers can grab even when the Far flag
        /// is cleared, whereas MRTK's ObjectManipulator ignores a far pointer unless Far is
        /// allowed.
        /// </summary>
        [SerializeField]
        private ManipulationProximityFlags allowFarManipulation = ManipulationProximityFlags.Near | ManipulationProximityFlags.Far;

        [SerializeField]
        private TransformFlags twoHandedManipulationType = TransformFlags.Move | TransformFlags.Rotate | TransformFlags.Scale;

        /// <summary>
        /// Neither one-hand rotation mode is read here, so a single pointer only moves the host;
        /// MRTK's ObjectManipulator also rotates the object with one hand, about the grab point or
        /// the object centre as these fields choose.
        /// </summary>
        [SerializeField]
        private RotateInOneHandType oneHandRotationModeNear = RotateInOneHandType.RotateAboutGrabPoint;

        [SerializeField]
        private RotateInOneHandType oneHandRotationModeFar = RotateInOneHandType.RotateAboutGrabPoint;

        [SerializeField]
        private bool enableConstraints = true;

        /// <summary>
        /// SmoothingFar and SmoothingNear are stored but never used, so each drag snaps the host
        /// straight to its target pose, while MRTK's ObjectManipulator smooths the motion when
        /// these are on.
        /// </summary>
        [SerializeField]
        private bool smoothingFar = true;

        [SerializeField]
        private bool smoothingNear = true;

        public ManipulationEvent OnManipulationStarted = new ManipulationEvent();

        public ManipulationEvent OnManipulationEnded = new ManipulationEvent();

        public ManipulationEvent OnHoverEntered = new ManipulationEvent();

        public ManipulationEvent OnHoverExited = new ManipulationEvent();

        private readonly List<IMixedRealityPointer> pointers = new List<IMixedRealityPointer>();
        private MixedRealityTransform startPose;
        private Vector3 startCentroid;
        private float startDistance;
        private Vector3 startDirection;

        public Transform HostTransform
        {
            get => hostTransform != null ? hostTransform : (hostTransform = transform);
            set => hostTransform = value;
        }

        public ManipulationHandFlags ManipulationType
        {
            get => manipulationType;
            set => manipulationType = value;
        }

        public ManipulationProximityFlags AllowFarManipulation
        {
            get => allowFarManipulation;
            set => allowFarManipulation = value;
        }

        public TransformFlags TwoHandedManipulationType
        {
            get => twoHandedManipulationType;
            set => twoHandedManipulationType = value;
        }

        public RotateInOneHandType OneHandRotationModeNear
        {
            get => oneHandRotationModeNear;
            set => oneHandRotationModeNear = value;
        }

        public RotateInOneHandType OneHandRotationModeFar
        {
            get => oneHandRotationModeFar;
            set => oneHandRotationModeFar = value;
        }

        public bool EnableConstraints
        {
            get => enableConstraints;
            set => enableConstraints = value;
        }

        public bool SmoothingFar
        {
            get => smoothingFar;
            set => smoothingFar = value;
        }

        public bool SmoothingNear
        {
            get => smoothingNear;
            set => smoothingNear = value;
        }

        public bool IsManipulating => pointers.Count > 0;

        protected virtual void Awake()
        {
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnDisable()
        {
            ForceEndManipulation();
        }

        public void ForceEndManipulation()
        {
            if (pointers.Count == 0)
            {
                return;
            }

            IMixedRealityPointer last = pointers[pointers.Count - 1];
            pointers.Clear();
            OnManipulationEnded.Invoke(new ManipulationEventData { ManipulationSource = gameObject, Pointer = last, PointerCentroid = last?.Position ?? Vector3.zero });
        }

        public virtual void OnPointerDown(MixedRealityPointerEventData eventData)
        {
            if (eventData == null || eventData.used || eventData.Pointer == null || !isActiveAndEnabled || pointers.Contains(eventData.Pointer))
            {
                return;
            }

            int maxPointers = (manipulationType & ManipulationHandFlags.TwoHanded) != 0 ? 2 : 1;
            if ((manipulationType & ManipulationHandFlags.OneHanded) == 0 && maxPointers == 1)
            {
                return;
            }

            if (pointers.Count >= maxPointers)
            {
                return;
            }

            bool wasManipulating = pointers.Count > 0;
            pointers.Add(eventData.Pointer);
            BeginPose();
            eventData.Use();
            if (!wasManipulating)
            {
                OnManipulationStarted.Invoke(new ManipulationEventData { ManipulationSource = gameObject, Pointer = eventData.Pointer, PointerCentroid = startCentroid, IsNearInteraction = eventData.Pointer is SpherePointer || eventData.Pointer is PokePointer });
            }
        }

        public virtual void OnPointerDragged(MixedRealityPointerEventData eventData)
        {
            if (eventData == null || !pointers.Contains(eventData.Pointer))
            {
                return;
            }

            Vector3 centroid = Centroid();
            var target = new MixedRealityTransform(startPose.Position + (centroid - startCentroid), startPose.Rotation, startPose.Scale);
            if (pointers.Count >= 2)
            {
                Vector3 direction = pointers[1].Position - pointers[0].Position;
                if ((twoHandedManipulationType & TransformFlags.Scale) != 0 && startDistance > 0f)
                {
                    target.Scale = startPose.Scale * (direction.magnitude / startDistance);
                }

                if ((twoHandedManipulationType & TransformFlags.Rotate) != 0 && startDirection != Vector3.zero && direction != Vector3.zero)
                {
                    target.Rotation = Quaternion.FromToRotation(startDirection, direction) * startPose.Rotation;
                }

                if ((twoHandedManipulationType & TransformFlags.Move) == 0)
                {
                    target.Position = startPose.Position;
                }
            }

            if (enableConstraints)
            {
                ManipulationHandFlags hands = pointers.Count >= 2 ? ManipulationHandFlags.TwoHanded : ManipulationHandFlags.OneHanded;
                foreach (TransformConstraint constraint in GetComponents<TransformConstraint>())
                {
                    if (constraint.isActiveAndEnabled && (constraint.HandType & hands) != 0)
                    {
                        constraint.ApplyConstraint(ref target);
                    }
                }
            }

            Transform host = HostTransform;
            host.position = target.Position;
            host.rotation = target.Rotation;
            host.localScale = target.Scale;
            eventData.Use();
        }

        public virtual void OnPointerUp(MixedRealityPointerEventData eventData)
        {
            if (eventData == null || !pointers.Remove(eventData.Pointer))
            {
                return;
            }

            eventData.Use();
            if (pointers.Count == 0)
            {
                OnManipulationEnded.Invoke(new ManipulationEventData { ManipulationSource = gameObject, Pointer = eventData.Pointer, PointerCentroid = eventData.Pointer.Position });
            }
            else
            {
                BeginPose();
            }
        }

        public virtual void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
        }

        public void OnBeforeFocusChange(FocusEventData eventData)
        {
            if (eventData == null)
            {
                return;
            }

            if (eventData.NewFocusedObject == gameObject)
            {
                OnHoverEntered.Invoke(new ManipulationEventData { ManipulationSource = gameObject, Pointer = eventData.Pointer });
            }
            else if (eventData.OldFocusedObject == gameObject)
            {
                OnHoverExited.Invoke(new ManipulationEventData { ManipulationSource = gameObject, Pointer = eventData.Pointer });
            }
        }

        public void OnFocusChanged(FocusEventData eventData)
        {
        }

        public void OnSourceDetected(SourceStateEventData eventData)
        {
        }

        public void OnSourceLost(SourceStateEventData eventData)
        {
            if (eventData?.InputSource?.Pointers == null)
            {
                return;
            }

            foreach (IMixedRealityPointer pointer in eventData.InputSource.Pointers)
            {
                if (pointers.Contains(pointer))
                {
                    ForceEndManipulation();
                    return;
                }
            }
        }

        private void BeginPose()
        {
            Transform host = HostTransform;
            startPose = new MixedRealityTransform(host.position, host.rotation, host.localScale);
            startCentroid = Centroid();
            if (pointers.Count >= 2)
            {
                startDirection = pointers[1].Position - pointers[0].Position;
                startDistance = startDirection.magnitude;
            }

            foreach (TransformConstraint constraint in GetComponents<TransformConstraint>())
            {
                constraint.Initialize(startPose);
            }
        }

        private Vector3 Centroid()
        {
            Vector3 sum = Vector3.zero;
            foreach (IMixedRealityPointer pointer in pointers)
            {
                sum += pointer.Position;
            }

            return pointers.Count > 0 ? sum / pointers.Count : Vector3.zero;
        }
    }
}
