/*
 * Turns this object toward the main camera through TransformUtil.LookAtY, adding a fixed Y
 * rotation offset. This happens once in Start and then every frame while _runInUpdate is set.
 */
using UnityEngine;

namespace UtilityBox
{
    public class LookAtCameraYAxis : MonoBehaviour
    {
        [SerializeField] private bool _runInUpdate = true;

        [SerializeField] private float _yAxisRotationOffset;

        /// <summary>
        /// Filled lazily from Camera.main and looked up again only while it is null, for example
        /// after the camera is destroyed.
        /// </summary>
        private Camera sceneCamera;

        void Start()
        {
            GetSceneCamera();
            UpdateLookAtCamera(_yAxisRotationOffset);
        }

        void Update()
        {
            if (_runInUpdate)
            {
                GetSceneCamera();
                UpdateLookAtCamera(_yAxisRotationOffset);
            }
        }

        /// <summary>
        /// With the calls shown, lookerObject is always null, so this object's own transform is the
        /// one rotated.
        /// </summary>
        private void UpdateLookAtCamera (float yRotOffset = 0, GameObject lookerObject = null)
        {
            if (lookerObject == null)
            {
                TransformUtil.LookAtY(transform, sceneCamera.transform.position, new Vector3(0, yRotOffset, 0), false);
            }
            else
            {
                TransformUtil.LookAtY(lookerObject.transform, sceneCamera.transform.position, new Vector3(0, yRotOffset, 0), false);
            }
        }

        private void GetSceneCamera()
        {
            if (sceneCamera == null)
            {
                sceneCamera = Camera.main;
            }
        }
    }
}
