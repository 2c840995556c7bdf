/*
 * Shrinks the main camera's far clip plane to limit view distance, and shows a sphere that follows
 * the camera and is scaled to match that distance. Start caches the camera and its original far
 * plane. ShowClipping switches between a 50-unit plane and that original value. ScaleUp and
 * ScaleDown step the plane by _scaleFactor within 5 to 100, but only while the sphere is shown.
 * Each change that leaves the sphere active pulses its shader.
 */
using UnityEngine;
using UnityEngine.UIElements;
using Vector3 = UnityEngine.Vector3;

namespace CalriNia.ARES.Systems.ViewDistance
{
    public class ViewDistanceClippingManager : MonoBehaviour
    {
        [SerializeField]
        private GameObject _sphereClipping;
        [SerializeField]
        private float _scaleFactor;

        /// <summary>
        /// Far plane read in Start; it is restored when clipping is turned off.
        /// </summary>
        private float _defaultFarClipping;
        private float CurrentFarClipping => _camera.farClipPlane;
        private Camera _camera;
        private ViewDistancePulseShaderHandler _shader;

        private void Start()
        {
            _camera = Camera.main;
            if (_camera == null)
            {
                Debug.LogError("Missing Camera Reference");
                return;
            }
            _defaultFarClipping = _camera.farClipPlane;
            // The sphere's uniform scale is kept equal to the far plane value after each change.
            _sphereClipping.transform.localScale = new Vector3(_defaultFarClipping, _defaultFarClipping, _defaultFarClipping);
            _sphereClipping.SetActive(false);
        }

        private void LateUpdate()
        {
            if(Camera.main == null)
            {
                return;
            }
            // Runs after Update so the sphere is centred on the camera's final position for the
            // frame.
            transform.position = Camera.main.transform.position;
        }

        public void ShowClipping(bool isShow)
        {
            _camera.farClipPlane = isShow ? 50f : _defaultFarClipping;
            // The sphere is activated before scaling and pulsing, since MaterialAnimation does
            // nothing on an inactive sphere; turning clipping off therefore hides the sphere
            // without a pulse.
            _sphereClipping.SetActive(isShow);
            _sphereClipping.transform.localScale = new Vector3(CurrentFarClipping, CurrentFarClipping, CurrentFarClipping);
            MaterialAnimation();
        }

        public void ScaleUp()
        {
            if (!_sphereClipping.activeSelf)
            {
                return;
            }

            // Example: with _scaleFactor 5 and a plane at 50, one call gives 55 and a sphere scale
            // of 55; at 100 or above, the plane is set to 100 and nothing else changes.
            if (_camera.farClipPlane >= 100)
            {
                _camera.farClipPlane = 100;
                return;
            }
            _camera.farClipPlane += _scaleFactor;
            var enlargedScale = new Vector3(CurrentFarClipping, CurrentFarClipping, CurrentFarClipping);
            _sphereClipping.transform.localScale = enlargedScale;
            MaterialAnimation();
        }

        public void ScaleDown()
        {
            if (!_sphereClipping.activeSelf)
            {
                return;
            }

            if (_camera.farClipPlane <= 5f)
            {
                _camera.farClipPlane = 5f;
                return;
            }
            _camera.farClipPlane -= _scaleFactor;
            var shrinkScale = new Vector3(CurrentFarClipping, CurrentFarClipping, CurrentFarClipping);
            _sphereClipping.transform.localScale = shrinkScale;
            MaterialAnimation();


        }

        /// <summary>
        /// True at or below the lower bound of 5, where ScaleDown no longer moves the plane.
        /// </summary>
        public bool IsScaleDownOutOfLimits()
        {
            return _camera.farClipPlane <= 5f;
        }

        public bool IsScaleUpOutOfLimits()
        {
            return _camera.farClipPlane >= 100;
        }

        private void MaterialAnimation()
        {
            if (!_sphereClipping.activeSelf)
            {
                return;
            }
            if (_sphereClipping.activeSelf)
            {
                // The handler is looked up on each pulse; a sphere without one is still resized
                // but not animated.
                _shader = _sphereClipping.GetComponent<ViewDistancePulseShaderHandler>();
                if (_shader != null)
                {
                    _shader.PulseOnce();
                }
            }

        }
    }
}
