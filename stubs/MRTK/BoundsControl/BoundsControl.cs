// Stand-in for MRTK2's Microsoft.MixedReality.Toolkit.UI.BoundsControl.BoundsControl: a box with handles around a target; keeps the
// target, its bounds collider (fitted to the target's renderers), the configuration and the active state. No handles are drawn.
using Microsoft.MixedReality.Toolkit.UI.BoundsControlTypes;
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.UI.BoundsControl
{
    public class BoundsControl : MonoBehaviour
    {
        [SerializeField]
        private GameObject targetObject;

        [SerializeField]
        private BoundsControlActivationType activation = BoundsControlActivationType.ActivateOnStart;

        [SerializeField]
        private bool hideElementsInInspector = true;

        [SerializeField]
        private BoxDisplayConfiguration boxDisplayConfiguration;

        [SerializeField]
        private LinksConfiguration linksConfiguration;

        [SerializeField]
        private ProximityEffectConfiguration handleProximityEffectConfiguration;

        [SerializeField]
        private RotationHandlesConfiguration rotationHandlesConfiguration;

        [SerializeField]
        private ScaleHandlesConfiguration scaleHandlesConfiguration;

        [SerializeField]
        private TranslationHandlesConfiguration translationHandlesConfiguration;

        private BoxCollider targetBounds;
        private bool active;

        public UnityEvent RotateStarted = new UnityEvent();

        public UnityEvent RotateStopped = new UnityEvent();

        public UnityEvent ScaleStarted = new UnityEvent();

        public UnityEvent ScaleStopped = new UnityEvent();

        public UnityEvent TranslateStarted = new UnityEvent();

        public UnityEvent TranslateStopped = new UnityEvent();

        public GameObject Target
        {
            get => targetObject != null ? targetObject : gameObject;
            set
            {
                targetObject = value;
                targetBounds = null;
            }
        }

        public BoxCollider TargetBounds
        {
            get
            {
                if (targetBounds == null)
                {
                    GameObject target = Target;
                    targetBounds = target.GetComponent<BoxCollider>();
                    if (targetBounds == null)
                    {
                        targetBounds = target.AddComponent<BoxCollider>();
                        FitToRenderers(target.transform, targetBounds);
                    }
                }

                return targetBounds;
            }
        }

        public bool Active
        {
            get => active;
            // Only stores the flag; the MRTK component also shows or hides its box and handles
            // when Active changes.
            set => active = value;
        }

        public BoundsControlActivationType BoundsControlActivation
        {
            get => activation;
            set
            {
                activation = value;
                Active = value == BoundsControlActivationType.ActivateOnStart;
            }
        }

        public bool HideElementsInInspector
        {
            get => hideElementsInInspector;
            set => hideElementsInInspector = value;
        }

        public BoxDisplayConfiguration BoxDisplayConfig
        {
            get => boxDisplayConfiguration;
            set => boxDisplayConfiguration = value;
        }

        public LinksConfiguration LinksConfig
        {
            get => linksConfiguration;
            set => linksConfiguration = value;
        }

        public ProximityEffectConfiguration HandleProximityEffectConfig
        {
            get => handleProximityEffectConfiguration;
            set => handleProximityEffectConfiguration = value;
        }

        public RotationHandlesConfiguration RotationHandlesConfig
        {
            get => rotationHandlesConfiguration;
            set => rotationHandlesConfiguration = value;
        }

        public ScaleHandlesConfiguration ScaleHandlesConfig
        {
            get => scaleHandlesConfiguration;
            set => scaleHandlesConfiguration = value;
        }

        public TranslationHandlesConfiguration TranslationHandlesConfig
        {
            get => translationHandlesConfiguration;
            set => translationHandlesConfiguration = value;
        }

        /// <summary>Recomputes the box from the target's bounds collider (kept; nothing is drawn).</summary>
        public void UpdateBounds()
        {
            targetBounds = null;
            _ = TargetBounds;
        }

        /// <summary>Fits the added box to the target's rendered bounds (its own and its children's renderers, in the target's space); with
        /// no renderer the box keeps its default.</summary>
        static void FitToRenderers(Transform target, BoxCollider box)
        {
            var renderers = target.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0) return;
            var bounds = Collider.TransformBounds(target.worldToLocalMatrix * renderers[0].localToWorldMatrix, renderers[0].localBounds);
            foreach (var renderer in renderers)
                bounds.Encapsulate(Collider.TransformBounds(target.worldToLocalMatrix * renderer.localToWorldMatrix, renderer.localBounds));
            box.center = bounds.center;
            box.size = bounds.size;
        }

        protected virtual void Start()
        {
            if (activation == BoundsControlActivationType.ActivateOnStart)
            {
                Active = true;
            }
        }
    }
}
