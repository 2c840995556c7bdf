/*
 * Keeps this object at a fixed offset from the main camera whenever no external pose has arrived
 * within SecondsToWaitforIsarUpdate seconds. SetPositionAndRotationFromExternal places it directly
 * and restarts that wait.
 */
using UnityEngine;

namespace CalriNia.ARES.Systems.ModelTracking
{
    public class IsarWebcamPositionController : MonoBehaviour
    {
        public Vector3 DefaultPositionOffset;
        public Vector3 DefaultRotationOffset;
        public float SecondsToWaitforIsarUpdate = 2f;

        private Quaternion _defaultRotationQuaternion;

        private float _lastUpdateTime;

        private Transform _mainCameraTransform;

        private void Awake()
        {
            _mainCameraTransform = Camera.main.transform;
            _defaultRotationQuaternion = Quaternion.Euler(DefaultRotationOffset);
        }

        private void Update()
        {
            // Example: with a wait of 2 s and the last external pose at time 10, camera following
            // resumes once Time.time passes 12. Because _lastUpdateTime starts at 0, the object
            // also follows the camera until the first external pose arrives.
            if ((Time.time - _lastUpdateTime) > SecondsToWaitforIsarUpdate)
            {
                // The offset is applied along the camera's own right, up and forward axes, and the
                // rotation offset is applied after the camera rotation.
                transform.SetPositionAndRotation(_mainCameraTransform.position +
                                                 _mainCameraTransform.transform.right * DefaultPositionOffset.x +
                                                 _mainCameraTransform.transform.up * DefaultPositionOffset.y +
                                                 _mainCameraTransform.transform.forward * DefaultPositionOffset.z,
                    _mainCameraTransform.rotation * _defaultRotationQuaternion);
            }
        }

        public void SetPositionAndRotationFromExternal(Vector3 position, Quaternion rotation)
        {
            transform.SetPositionAndRotation(position, rotation);
            _lastUpdateTime = Time.time;
        }
    }
}
