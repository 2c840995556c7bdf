/*
 * Gives a model GameObject an MRTK BoundsControl and moves the model around the centre of its
 * bounds rather than its pivot. Initialize must run first: it creates or reuses the BoundsControl,
 * shows it, measures the unrotated extents and builds a helper GameObject at the bounds centre.
 * Two seconds later it moves a direct child named "rigRoot" under that helper. UpdatePosition and
 * ResetDefaultPosition briefly parent the model under the helper, pose the helper, then detach.
 * When Unsubscribe removes the last subscriber, the parent is restored and the added components,
 * the helper and this component are destroyed.
 */
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.Tools.BoundingBoxWidget
{
    public class BoundingBoxControl : MonoBehaviour
    {
        private Vector3 _boundsExtents = Vector3.zero;

        private BoundsControl _boundsControl;

        /// <summary>
        /// Objects using this widget; checked with List.Contains, so each sender can be registered
        /// once.
        /// </summary>
        private List<object> _subscribers = new List<object>();

        public BoundsControl BoundsControl
        {
            get { return _boundsControl; }
        }

        public Vector3 BoundsExtents
        { get { return _boundsExtents; } }

        public string ModelName { get; set; }

        public Quaternion Rotation
        {
            get { return gameObject.transform.rotation; }
        }

        /// <summary>
        /// World position of the bounds centre, captured when the helper is built.
        /// </summary>
        public Vector3 Position;

        private Vector3 _defaultPosition;

        private Quaternion _defaultRotation;

        private BoundingBoxConfiguration _boxConfiguration;

        private GameObject _positionHelper;

        /// <summary>
        /// Parent the model had before it went under the helper; restored on detach and on cleanup.
        /// </summary>
        private Transform _currentParent;

        private Transform rigRoot;

        private Transform _transform
        {
            get { return transform; }
        }

        public Transform HelperPosition
        {
            get { return _positionHelper.transform; }
        }

        private bool _isBoundVisible;

        public bool IsVisible
        {
            get { return _boundsControl.Active; }
            set
            {
                if (_boundsControl != null)
                {
                    // Refreshes the control with the bounds collider briefly enabled before
                    // turning the control on or off.
                    BoundingVisual();
                    ((MonoBehaviour)_boundsControl).enabled = value;
                    _boundsControl.Active = value;
                }
            }
        }

        public void Subscriber(object sender)
        {
            if (_subscribers.Contains(sender))
            {
                Debug.LogError("Already Subscribed");
                return;
            }
            _subscribers.Add(sender);
        }

        public void Unsubscribe(object sender)
        {
            if (!_subscribers.Contains(sender))
            {
                Debug.LogError("Object not Subscribed");
                return;
            }
            _subscribers.Remove(sender);
            // Cleanup acts only once the list is empty, so other subscribers keep the widget
            // alive.
            BoundingBoxCleaning();
        }

        private void BoundingBoxCleaning()
        {
            if (_subscribers == null || _subscribers.Count == 0)
            {
                _transform.parent = _currentParent;
                UnityEngine.Object.Destroy(gameObject.GetComponent<BoundsControl>());
                UnityEngine.Object.Destroy(gameObject.GetComponent<BoxCollider>());
                UnityEngine.Object.Destroy(gameObject.GetComponent<ConstraintManager>());
                if (_positionHelper != null)
                {
                    if (rigRoot != null)
                    {
                        // The rig goes back under the model first, because destroying the helper
                        // also destroys its children.
                        rigRoot.SetParent(_transform);
                    }
                    UnityEngine.Object.Destroy(_positionHelper);
                }
                // Removes only this component; Unity carries out each Destroy at the end of the
                // frame.
                UnityEngine.Object.Destroy(this);
            }
        }

        private void AddBoundingControl()
        {

            _boundsControl = gameObject.GetComponent<BoundsControl>();
            if (_boundsControl != null)
            {
                // An existing BoundsControl is reused as it is, without applying
                // _boxConfiguration.
                return;
            }

            var boundsObject = gameObject;
            _boundsControl = boundsObject.AddComponent<BoundsControl>();
            // With manual activation the control is shown or hidden only through Active, which
            // IsVisible sets.
            _boundsControl.BoundsControlActivation = Microsoft.MixedReality.Toolkit.UI.BoundsControlTypes.BoundsControlActivationType.ActivateManually;
            _boundsControl.HideElementsInInspector = false;
            _boundsControl.BoxDisplayConfig = _boxConfiguration.BoxDisplayConfiguration;
            _boundsControl.LinksConfig = _boxConfiguration.LinksConfiguration;
            _boundsControl.HandleProximityEffectConfig = _boxConfiguration.ProximityEffectConfiguration;
            _boundsControl.RotationHandlesConfig = _boxConfiguration.RotationHandlesConfiguration;
            _boundsControl.ScaleHandlesConfig = _boxConfiguration.ScaleHandlesConfiguration;
            _boundsControl.TranslationHandlesConfig = _boxConfiguration.TranslationHandlesConfiguration;
            _boundsControl.Target = boundsObject;

            _boundsControl.Active = IsVisible;
        }

        private void AddHelper()
        {
            if (_positionHelper != null)
            {
                // Calling Initialize again replaces the previous helper.
                UnityEngine.Object.Destroy(_positionHelper);
            }

            _currentParent = transform.parent;
            _positionHelper = new GameObject
            {
                tag = "WidgetTools"
            };

            var helperTransform = _positionHelper.transform;

            helperTransform.parent = _transform;

            // Example: a model at world (1, 0, 0), unrotated and unscaled, with a bounds centre of
            // (0, 0.5, 0) gets a helper at (1, 0.5, 0); the model then hangs under it with a (0,
            // -0.5, 0) offset.
            helperTransform.localPosition = _boundsControl.TargetBounds.center;
            helperTransform.rotation = _transform.rotation;

            _positionHelper.name = $"{gameObject.transform} Position Helper";
            helperTransform.parent = _currentParent;
            _transform.parent = helperTransform;

            Position = helperTransform.position;

            // This pose is what ResetDefaultPosition returns to.
            _defaultPosition = helperTransform.position;
            _defaultRotation = helperTransform.rotation;

            // Afterwards the helper sits at the scene root and the model is back under its
            // original parent.
            DetachFormHelper();
        }

        private void MoveRingRootUnderHelper()
        {
            rigRoot = null;

            // Only direct children are searched, and the first one named "rigRoot" is taken.
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (child.name == "rigRoot")
                {
                    rigRoot = child;
                    break;
                }
            }

            if (rigRoot == null)
            {
                return;
            }
            rigRoot.parent = null;
            // SetParent keeps the world pose, so the rig stays in place but from then on moves
            // with the helper.
            rigRoot.SetParent(_positionHelper.transform);
        }

        public void Initialize(BoundingBoxConfiguration sentConfig)
        {
            _boxConfiguration = sentConfig;


            AddBoundingControl();
            // Without a BoundsControl nothing else is set up, and the helper needed by the move
            // methods is not created.
            if (_boundsControl == null)
            {
                return;
            }

            EnableBounds();
            CalculateExtents();

            AddHelper();
            
            // Runs two seconds later through MonoBehaviour.Invoke, so until then the rig does not
            // follow the helper.
            Invoke(nameof(MoveRingRootUnderHelper), 2);
        }

        private void EnableBounds()
        {
            if (_boundsControl == null)
            {
                return;
            }

            IsVisible = true;
        }

        private void OnDisable()
        {
            if (_boundsControl == null)
            {
                return;
            }
            // Visibility is remembered on disable and reapplied in OnEnable; before Initialize
            // there is no control and both return at once.
            _isBoundVisible = IsVisible;
        }

        private void OnEnable()
        {
            if (_boundsControl == null)
            {
                return;
            }
            BoundingVisual();
            ((MonoBehaviour)_boundsControl).enabled = _isBoundVisible;
            _boundsControl.Active = _isBoundVisible;
        }

        private void BoundingVisual()
        {
            // A disabled collider reports empty bounds, so the bounds collider is on while the
            // control is switched off and on again, then turned off so it does not stay active.
            _boundsControl.TargetBounds.enabled = true;
            ((MonoBehaviour)_boundsControl).enabled = false;
            ((MonoBehaviour)_boundsControl).enabled = true;
            _boundsControl.TargetBounds.enabled = false;
        }

        private void CalculateExtents()
        {
            _boundsExtents = Vector3.zero;
            var bounds = _boundsControl.TargetBounds;
            var target = _boundsControl.Target;

            if (_boundsControl == null || bounds == null || target == null)
            {
                return;
            }

            if (!bounds.enabled)
            {
                bounds.enabled = true;
            }

            var tempTransform = target.transform;
            var rotation = tempTransform.rotation;

            // With identity rotation and synced physics, the collider's world-aligned bounds match
            // the model's own axes. Example: a 2×1×1 box turned 45° about Y would read extents of
            // about (1.06, 0.5, 1.06); unrotated it reads (1, 0.5, 0.5).
            tempTransform.rotation = Quaternion.identity;
            Physics.SyncTransforms();

            _boundsExtents = bounds.bounds.extents;

            // The rotation is restored and physics synced again, so measuring leaves the model's
            // pose unchanged.
            tempTransform.rotation = rotation;
            Physics.SyncTransforms();

            _boundsControl.TargetBounds.enabled = false;
        }

        public void ResetDefaultPosition()
        {
            AttachToHelper();

            _positionHelper.transform.position = _defaultPosition;
            _positionHelper.transform.rotation = _defaultRotation;

            DetachFormHelper();
        }

        public void UpdatePosition(Vector3 position, Quaternion rotation)
        {
            AttachToHelper();
            // The pose is given to the helper, that is to the bounds centre, and the model follows
            // with its offset kept.
            _positionHelper.transform.position = position;
            _positionHelper.transform.rotation = rotation;
            DetachFormHelper();
        }

        private void AttachToHelper()
        {
            // The parent is captured again and the helper rebuilt from the model's current pose,
            // so each move starts from where the model is now.
            _currentParent = transform.parent;

            var helperTransform = _positionHelper.transform;

            // The helper is placed at the bounds centre in the model's local space, then becomes
            // its sibling; setting Transform.parent keeps the world pose.
            helperTransform.parent = _transform;
            helperTransform.localPosition = _boundsControl.TargetBounds.center;
            helperTransform.rotation = _transform.rotation;
            helperTransform.parent = _currentParent;
            _transform.parent = helperTransform;
        }

        private void DetachFormHelper()
        {
            _transform.parent = _currentParent;
            // The helper goes back to the scene root and no longer moves with the model's parent.
            _positionHelper.transform.parent = null;
        }
    }
}
