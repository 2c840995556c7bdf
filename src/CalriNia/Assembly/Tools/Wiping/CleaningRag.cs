/*
 * Rag tool with cloth physics that can sit in a dock. Grabbing a docked rag moves it under the
 * assembly root, and releasing it while it is still docked snaps it back to its start. Cloth
 * damping is lowered while the rag is held and restored on release.
 */
using System;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Core;
using CalriNia.Assembly.InputFeatures;
using Microsoft.MixedReality.Toolkit;
using Sirenix.OdinInspector;
using UnityEngine;

namespace CalriNia.Assembly.Tools.Wiping
{
    /// <summary>
    /// Awake also runs in the editor, but the height offset is applied only in play mode.
    /// </summary>
    [ExecuteInEditMode]
    [RequireComponent(typeof(Cloth))]
    public class CleaningRag : ToolBase
    {
        #region Fields

        [SerializeField]
        private GameObject _raft;

        private Cloth _cloth;

        #endregion

        #region Properties

        public bool IsDocked { get; internal set; }

        [field: SerializeField, ReadOnly]
        internal float HeightOffset { get; private set; }

        #endregion

        #region Methods

        #region Unity Methods

        protected override void Awake()
        {
            if (!TryGetComponent(out _cloth))
            {
                Debug.LogError($"No Cloth component for this Cleaning Rag!", gameObject);
            }

            // Replaces any grabber assigned in the inspector with the one on this object, so the
            // grab events used in Start come from it.
            if (!TryGetComponent(out _customGrabber))
            {
                Debug.LogError($"No {nameof(CustomGrabber)} component for this Cleaning Rag!", gameObject);
            }

            if (Application.isPlaying)
            {
                transform.position += Vector3.up * HeightOffset;
            }

            // Runs after the height offset is applied, so the stored original pose already
            // includes it and Reset returns the rag to the raised position.
            base.Awake();
        }

        #endregion

        #region Class Methods


        private void Start()
        {
            _customGrabber.GrabStarted.AddListener(CustomGrabber_GrabStarted);
            _customGrabber.GrabEnded.AddListener(CustomGrabber_GrabEnded);
        }

        private void CustomGrabber_GrabStarted(CustomHand customHand)
        {
            if (IsDocked)
            {
                Transform assemblyDataTransform = AppManager.CurrentAssemblyData.AssemblyRoot.transform;
                // Keeps the world pose while reparenting, so the rag does not jump when it is
                // picked from the dock.
                transform.SetParent(assemblyDataTransform, true);
            }

            _cloth.damping = 0.85f;
        }

        private void CustomGrabber_GrabEnded(CustomHand customHand)
        {
            _cloth.damping = 1f;
            // Clears any acceleration set on the cloth while it was held.
            _cloth.externalAcceleration = Vector3.zero;

            if (IsDocked)
            {
                Reset();
            }
        }

        public override async void Reset()
        {
            base.Reset();

            _cloth.enabled = false;
            // The cloth stays off for three frames after the rag is moved back, then resumes from
            // there.
            await UniTask.DelayFrame(3);
            _cloth.enabled = true;
        }

        #endregion

        #endregion
    }
}
