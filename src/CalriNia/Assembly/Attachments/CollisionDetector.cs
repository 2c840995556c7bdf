/*
 * Tracks whether an object is attached to a target by keeping one hit flag per generated collider
 * marker. Init sets the starting state and asks the subclass's GenerateColliders for markers on
 * both the local and the target transform. Enter and exit reports by index then flip flags:
 * attachment is raised once every flag is set, and detachment as soon as one clears. Automatic and
 * reset calls set all flags at once. IsEnabled only silences the events, while flags and
 * IsAttached keep updating.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace CalriNia.Assembly.Attachments
{
    [Serializable]
    public class CollisionDetector
    {
        /// <summary>
        /// Allocated by the subclass GenerateColliders. Since Init generates twice, the array from
        /// the target call is the one kept; its indices match those given to the local markers.
        /// </summary>
        protected bool[] _collidersHit;
        #region Properties
        /// <summary>
        /// Init adds OnCubeCollided and OnCubeExited to these, so invoking them with a marker index
        /// updates the flags.
        /// </summary>
        public EventHandler<int> OnCubeCollidedHandler { get; private set; }
        public EventHandler<int> OnCubeExitedHandler { get; private set; }
        public List<Transform> LocalColliders { get; private set; }
        public List<Transform> TargetColliders { get; private set; }
        [field: SerializeField]
        public bool IsAttached { get; protected set; }
        private bool IsEnabled { get; set; } = true;
        #endregion Properties
        #region Events
        protected event EventHandler<AttachType> OnAttachment;
        protected event EventHandler<AttachType> OnDetachment;
        #endregion Events
        #region Methods
        public void Init(Transform originalTransform, Transform targetTransform, bool isAttached, GameObject prefabCollider)
        {
            IsAttached = isAttached;
            // Activated first so the instances made from the prefab start active.
            prefabCollider.SetActive(true);
            LocalColliders = GenerateColliders(originalTransform, prefabCollider, true);
            TargetColliders = GenerateColliders(targetTransform, prefabCollider, false);
            OnCubeCollidedHandler += OnCubeCollided;
            OnCubeExitedHandler += OnCubeExited;
        }
        /// <summary>
        /// The base version returns an empty list and allocates no flags; subclasses fill both.
        /// </summary>
        protected virtual List<Transform> GenerateColliders(Transform transformOfParent, GameObject prefabCollider, bool generateCubeCollider)
        {
            return new List<Transform>();
        }
        /// <summary>
        /// With three markers, hits on 0 and 1 leave attachment off; the hit on 2 completes the set
        /// and raises a Manual attachment. Further hits while already attached raise nothing.
        /// </summary>
        private void OnCubeCollided(object sender, int index)
        {
            _collidersHit[index] = true;
            bool attached = true;
            foreach (var collide in _collidersHit)
            {
                if (!collide)
                {
                    attached = false;
                    break;
                }
            }
            if (attached && !IsAttached)
            {
                IsAttached = true;
                if (IsEnabled)
                {
                    OnAttachment?.Invoke(this, AttachType.Manual);
                }
            }
        }
        /// <summary>
        /// Unlike OnCubeCollided, this raises attachment even when IsAttached was already true.
        /// </summary>
        internal void AutomaticCollision()
        {
            for (int i = 0; i < _collidersHit.Length; i++)
            {
                _collidersHit[i] = true;
            }
            IsAttached = true;
            if (IsEnabled)
            {
                OnAttachment?.Invoke(this, AttachType.Automatic);
            }
        }
        internal void AutomaticDetachment()
        {
            for (int i = 0; i < _collidersHit.Length; i++)
            {
                _collidersHit[i] = false;
            }
            IsAttached = false;
            if (IsEnabled)
            {
                OnDetachment?.Invoke(this, AttachType.Automatic);
            }
        }
        /// <summary>
        /// A single exit is enough to detach, even while other markers still report hits.
        /// </summary>
        protected virtual void OnCubeExited(object sender, int index)
        {
            _collidersHit[index] = false;
            if (IsAttached)
            {
                IsAttached = false;
                if (IsEnabled)
                {
                    OnDetachment?.Invoke(this, AttachType.Manual);
                }
            }
        }
        /// <summary>
        /// Clears all flags; the Automatic detachment event is raised only if the state was
        /// attached.
        /// </summary>
        public void ResetState()
        {
            for (int i = 0; i < _collidersHit.Length; i++)
            {
                _collidersHit[i] = false;
            }
            if (IsAttached)
            {
                IsAttached = false;
                if (IsEnabled)
                {
                    OnDetachment?.Invoke(this, AttachType.Automatic);
                }
            }
        }
        public void EnableCollisionsListener()
        {
            IsEnabled = true;
        }
        public void DisableCollisionsListener()
        {
            IsEnabled = false;
        }
        #region External Event Utilities
        public void AddListenerOnAttachment(EventHandler<AttachType> onCollisionAttachmentCallback)
        {
            OnAttachment += onCollisionAttachmentCallback;
        }
        public void AddListenerOnDetachment(EventHandler<AttachType> onCollisionDetachmentCallback)
        {
            OnDetachment += onCollisionDetachmentCallback;
        }
        public void RemoveListenerOnAttachment(EventHandler<AttachType> onCollisionAttachmentCallback)
        {
            OnAttachment -= onCollisionAttachmentCallback;
        }
        public void RemoveListenerOnDetachment(EventHandler<AttachType> onCollisionDetachmentCallback)
        {
            OnDetachment -= onCollisionDetachmentCallback;
        }
        #endregion External Event Utilities
        /// <summary>
        /// Destroyes all generated ColliderObjects on this <see cref="CollisionDetector"/>.
        /// </summary>
        public void Cleanup()
        {
            // Indexes both lists by the target count, so it relies on both having the same length;
            // each subclass makes the same number of markers per call. Unity defers Destroy to the
            // end of the frame, while the lists are emptied at once.
            for (int i = 0; i < TargetColliders.Count; i++)
            {
                UnityEngine.Object.Destroy(TargetColliders[i].gameObject);
                UnityEngine.Object.Destroy(LocalColliders[i].gameObject);
            }
            TargetColliders.Clear();
            LocalColliders.Clear();
        }
        #endregion Methods
    }
}
