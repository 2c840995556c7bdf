/*
 * Registers a rigged hand with the hand-capture mediator for its lifetime and stores the default
 * hand material so it can be restored. In Start, the hand counts as a playback hand if any active
 * controller of the input playback service uses this GameObject as its visualizer proxy. A
 * playback hand has its mesh shown, is tinted with the mediator's current animated-hand color, and
 * has pointers turned off on the active playback controllers.
 */
using CalriNia.ARES.Runtime.AresBasicHandVisualizer;
using CalriNia.ARES.Systems.HandToolVisualizer;
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using Zenject;
using MRTKHandedness = Microsoft.MixedReality.Toolkit.Utilities.Handedness;

namespace CalriNia.ARES.Systems.Tools.HandCapture
{
    using EPOOutline;
    using UtilityBox.MixedReality;

    public class RiggedHandObject : MonoBehaviour
    {
        [SerializeField] private Handedness _handedness = default;

        [SerializeField] private SkinnedMeshRenderer _skinnedMeshRenderer = default;
        [SerializeField] private ARESRiggedHandVisualizer _aresRiggedHandVisualizer = default;
        [SerializeField] private Outlinable _outlineComponent = default;
        private Color _originalHandColor = default;
        private Material _originalHandMaterial = default;

        /// <summary>
        /// When the field is unassigned, GetComponent is called again on each access.
        /// </summary>
        public ARESRiggedHandVisualizer AresRiggedHandVisualizer => _aresRiggedHandVisualizer ? _aresRiggedHandVisualizer : GetComponent<ARESRiggedHandVisualizer>();
        public Outlinable OutlineComponent => _outlineComponent;
        public Material OriginalHandMaterial => _originalHandMaterial;

        private IMixedRealityInputPlaybackService _playbackService;
        /// <summary>
        /// Fetched from the core services and cached once the lookup returns non-null.
        /// </summary>
        private IMixedRealityInputPlaybackService PlaybackService => _playbackService ??= CoreServices.GetInputSystemDataProvider<IMixedRealityInputPlaybackService>();

        [Inject] private HandCapturePanelGUIMediator _handCapturePanelGUIMediator;
        [Inject] private MeshCollisionVisualMediator _meshCollisionVisualMediator;

        public SkinnedMeshRenderer SkinnedMeshRenderer => _skinnedMeshRenderer ??= GetComponentInChildren<SkinnedMeshRenderer>();
        public MRTKHandedness GetHandedness => _handedness;

        public void ResetHandMaterial()
        {
            // Restores the stored default material. Before Start has stored it, this does nothing.
            if (_originalHandMaterial != null)
            {
                SkinnedMeshRenderer.sharedMaterial = _originalHandMaterial;
            }
        }

        private void Start()
        {
            _handCapturePanelGUIMediator.AddRiggedHand(this);
            // The default comes from the collision visual mediator, not from the renderer's
            // current material.
            _originalHandMaterial = _meshCollisionVisualMediator.DefaultMaterial;
            _originalHandColor = _originalHandMaterial.color;

            if (IsAnimatedHands())
            {
                _skinnedMeshRenderer.gameObject.SetActive(true);
                // Accessing .material gives this renderer its own material instance, so the tint
                // leaves the shared default material unchanged.
                SkinnedMeshRenderer.material.color = _handCapturePanelGUIMediator.CurrentAnimatedHandColor;
                PlaybackService.GetActiveControllers().SetEnablePointers(false);
            }
        }

        public bool IsAnimatedHands()
        {
            // Returns true on the first active controller whose visualizer proxy is this
            // GameObject.
            foreach (var controller in PlaybackService.GetActiveControllers())
            {
                var handController = controller.Visualizer.GameObjectProxy;
                if (handController != null && handController == gameObject)
                {
                   return true;
                }
            }
            return false;
        }

        private void OnDestroy()
        {
            _handCapturePanelGUIMediator.RemoveRiggedHand(this);
        }
    }
}
