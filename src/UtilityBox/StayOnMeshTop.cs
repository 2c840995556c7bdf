/*
 * Each frame, keeps a target object on top of a MeshRenderer's world bounds. The height is the top
 * of the bounds plus padding, and x and z come from the renderer's transform. When edge alignment
 * is on, the point is pushed sideways by the bounds' z half-size along a flattened direction
 * between the camera and the target. The renderer and target default to this GameObject's, and the
 * camera comes from CameraCache, then Camera.main. Start snaps the target to the renderer once,
 * and Update refines the position.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace UtilityBox
{
    public class StayOnMeshTop : MonoBehaviour
    {
        [SerializeField] private bool _lookAtCamera = true;

        /// <summary>
        /// Not serialized, so a value found in Reset is not saved. At runtime it comes from
        /// GetCollider in Start, or from TargetMeshRenderer if that is set first.
        /// </summary>
        private MeshRenderer _targetMeshRenderer;
        [SerializeField] private GameObject _targetObject;
        [SerializeField] private float _yAxisPadding;
        [Tooltip("Align the position to the edge of the mesh bounding box.")]
        [SerializeField] private bool _alignToMeshEdge = true;

        private Vector3 _closestPointOnBound;
        Camera _sceneCamera;

        public MeshRenderer TargetMeshRenderer { get => _targetMeshRenderer; set => _targetMeshRenderer = value; }
        public GameObject TargetObject { get => _targetObject; set => _targetObject = value; }

        void OnEnable()
        {
            GetCamera();
        }

        void Start()
        {
            // Despite its name, this looks up a MeshRenderer.
            GetCollider();
            GetTargetObject();

            // Unlike the collider version, there is no null guard. A MeshRenderer must be found or
            // assigned before Start.
            _targetObject.transform.position = _targetMeshRenderer.transform.position;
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

            if (_targetMeshRenderer != null && _targetMeshRenderer.enabled)
            {
                Vector3 mostDistantY =  _targetObject.transform.TransformPoint(0, 10000, 0);
                var bounds = _targetMeshRenderer.bounds;
                // Renderer bounds are a world-space axis-aligned box. Clamping the far-up probe
                // gives bounds.max.y for an upright target. For example, a top at 1.2 with padding
                // 0.05 gives y 1.25.
                _closestPointOnBound = bounds.ClosestPoint(mostDistantY);
                float yPos = _closestPointOnBound.y + _yAxisPadding;

                var curTransform = _targetMeshRenderer.transform;
                var newPos = new Vector3(curTransform.position.x, yPos, curTransform.position.z);

                // This branch uses _sceneCamera without the null check made for the look-at, so a
                // camera must exist whenever edge alignment is on.
                if (_alignToMeshEdge) //? option to align the position to the edge of the mesh bounding box.
                {
                    float bounZExtent = bounds.extents.z;
                    var direction = VectorUtil.GetDirection(_sceneCamera.transform.position, _targetObject.transform.position);
                    // Zeroing Y keeps the offset horizontal, so the height computed above is kept.
                    direction =  VectorUtil.SetY(direction, 0);//? remove Y component of the direction
                    // The offset length is extents.z times the direction's length. With extents.z
                    // 0.5 and a unit direction, the target moves 0.5 toward the box edge on the
                    // camera side.
                    var dir = bounZExtent * direction;
                    newPos += dir;
                }

                // Applied only while the renderer exists and is enabled. Otherwise the last
                // position is kept.
                _targetObject.transform.position = newPos;
            }
        }

        void GetCollider()
        {
            if (_targetMeshRenderer == null)
            {
                _targetMeshRenderer = GetComponent<MeshRenderer>();
            }
        }

        void GetTargetObject()
        {
            if (_targetObject is null)
            {
                _targetObject = gameObject;
            }
        }

        void GetCamera()
        {
            // CameraCache is tried before Camera.main, the same order as in the collider version.
            if (_sceneCamera is null)
            {
                _sceneCamera = Microsoft.MixedReality.Toolkit.Utilities.CameraCache.Main;
            }

            if (_sceneCamera is null)
            {
                _sceneCamera = Camera.main;
            }
        }
    }
}
