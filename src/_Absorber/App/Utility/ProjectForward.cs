/*
 * Keeps a decal placed and sized where a reference camera's forward ray hits the scene, and redoes
 * this at Start and in every LateUpdate. In gimbal-locked mode the camera's parent copies another
 * camera's parent rotation, and the decal moves to the hit point. After OnGrabStart the camera
 * looks at the decal instead, and only the decal's height follows the hit. ResetBlanket turns
 * locked mode back on and copies the gimbal camera's rotation.
 */
using UnityEngine;

namespace _Absorber.App.Utility {
    public class ProjectForward : MonoBehaviour {
        [SerializeField] Camera blanketRefCam;
        [SerializeField] Camera gimbleRefCam;
        LayerMask mask = 1 << 0 | 1 << 1 | 1 << 2;
        [SerializeField] Transform decalTransform;

        public bool _lockToGimble = true;

        void Start() {
            UpdateBlanketPosition();
        }

        void LateUpdate() {
            UpdateBlanketPosition();
        }

        void UpdateBlanketPosition() {
            //Orient Camera
            if (!_lockToGimble)
                blanketRefCam.transform.LookAt(decalTransform);
            else
                blanketRefCam.transform.parent.rotation = gimbleRefCam.transform.parent.rotation;

            //Raycast
            var forward = blanketRefCam.transform.forward;

            // Inverting the mask leaves layers 0, 1 and 2 out of the ray. If nothing is hit within
            // 1000 units, the decal, clip plane and scale keep their values for this frame.
            if (!Physics.Raycast(blanketRefCam.transform.position, forward, out var hit, 1000f, ~mask))
                return;

            if (_lockToGimble)
                decalTransform.position = hit.point;
            else
                decalTransform.position = new Vector3(decalTransform.position.x, hit.point.y, decalTransform.position.z);

            var distance = hit.distance;
            // Putting the far plane at the hit distance makes the frustum corners computed below
            // lie at the depth of the surface.
            blanketRefCam.farClipPlane = distance;

            //Calc frostrum to size canvas appropriately
            var frostrum = new Vector3[4];
            blanketRefCam.CalculateFrustumCorners(new Rect(0f, 0f, 1f, 1f), blanketRefCam.farClipPlane, Camera.MonoOrStereoscopicEye.Mono, frostrum);

            // Width is measured between corners 0 and 1, and height between corners 2 and 1, of
            // the far-plane rectangle.
            float width = Vector3.Distance(frostrum[0], frostrum[1]);
            float height = Vector3.Distance(frostrum[2], frostrum[1]);

            //Set Size
            var originalParent = decalTransform.parent;
            // With no parent, localScale is world scale. Assigning the parent back keeps the world
            // transform, so the frustum size survives the parent's own scale.
            decalTransform.transform.parent = null;
            decalTransform.localScale = new Vector3(height, width, Mathf.Max(height, width));
            decalTransform.parent = originalParent;

            Debug.DrawLine(blanketRefCam.transform.position, hit.point, Color.green);
        }

        public void OnGrabStart() {
            _lockToGimble = false;
        }

        public void OnGrabEnd() { }

        public void ResetBlanket() {
            _lockToGimble = true;
            blanketRefCam.transform.rotation = gimbleRefCam.transform.rotation;
        }
    }
}
