/*
 * Each frame, keeps a target object sitting on top of a collider's world bounding box. The object
 * takes the collider transform's x and z, and the top of the bounds plus padding for y. Optionally
 * it also turns to face the camera around Y. Missing references fall back to this GameObject's
 * collider and to this GameObject as the target. The camera comes from MRTK's CameraCache, then
 * Camera.main. Start snaps the target onto the collider's position once; Update then raises it to
 * the top.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace UtilityBox
{
    public class StayOnColliderTop : MonoBehaviour
    {
        [SerializeField] private bool _lookAtCamera = true;
        
        [SerializeField] private Collider _targetCollider;
        [SerializeField] private GameObject _targetObject;
        /// <summary>
        /// World-space height added above the top of the bounds. A negative value sinks the object
        /// into it.
        /// </summary>
        [SerializeField] private float _yAxisPadding;

        private Vector3 _closestPointOnBound;
        Camera _sceneCamera;

        public Collider TargetCollider { get => _targetCollider; set => _targetCollider = value; }
        public GameObject TargetObject { get => _targetObject; set => _targetObject = value; }

        void OnEnable()
        {
            GetCamera();
        }

        void Start()
        {
            GetCollider();
            GetTargetObject();

            // Places the target on the collider, if there is one after the fallbacks above, before
            // the first Update.
            if (_targetCollider != null)
            {
                _targetObject.transform.position = _targetCollider.transform.position;
            }
            // OnEnable already tried this. Repeating it in Start picks up a camera that appeared
            // after enable.
            GetCamera();
        }

        void Reset()
        {
            GetTargetObject();
            GetCollider();
        }

        void Update()
        {
            //look at camera
            if (_lookAtCamera && _sceneCamera != null)
            {
                TransformUtil.LookAtY(_targetObject.transform, _sceneCamera.transform.position, isReverse: false);
            }

            // With no collider, or a disabled one, the object stays where it was last placed.
            if (_targetCollider != null && _targetCollider.enabled)
            {
                // Probes a point 10000 local units up the target's axis. ClosestPointOnBounds
                // clamps it to the box, so its y becomes the top of the bounds when the target is
                // roughly upright. For example, with bounds spanning y 0 to 2 and padding 0.1, the
                // result is y 2.1.
                Vector3 mostDistantY =  _targetObject.transform.TransformPoint(0, 10000, 0);
                _closestPointOnBound = _targetCollider.ClosestPointOnBounds(mostDistantY);
                float yPos = _closestPointOnBound.y + _yAxisPadding;
               
                var curTransform = _targetCollider.transform;
                // x and z come from the collider's transform, not the bounds centre, so a pivot
                // offset from the shape's centre shows through.
                var newPos = new Vector3(curTransform.position.x, yPos, curTransform.position.z);
                _targetObject.transform.position = newPos;
            }
        }

        void GetCollider()
        {
            if (_targetCollider == null)
            {
                _targetCollider = GetComponent<Collider>();
            }
        }

        void GetTargetObject()
        {
            if (_targetObject == null)
            {
                _targetObject = gameObject;
            }
        }

        void GetCamera()
        {
            if (_sceneCamera == null)
            {
                // MRTK's camera cache is tried first; Camera.main is used only if it yields
                // nothing.
                _sceneCamera = Microsoft.MixedReality.Toolkit.Utilities.CameraCache.Main;
            }
            
            if (_sceneCamera == null)
            {
                _sceneCamera = Camera.main;
            }
        }
    }
}
