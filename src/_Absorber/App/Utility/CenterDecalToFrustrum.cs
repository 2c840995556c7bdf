/*
 * Each frame, casts a ray along the target camera's view direction. On a hit, it moves the decal
 * to the hit point, pulls the camera's far clip plane in to the hit, and scales the decal to the
 * frustum's cross-section at that distance. With no hit within 1000 units, the decal renderer is
 * hidden.
 */
using UnityEngine;

namespace _Absorber.App.Utility
{
    public class CenterDecalToFrustrum : MonoBehaviour
    {
        [SerializeField] private Camera targetCam;
        [SerializeField] private Transform decalTransform;
        [SerializeField] private MeshRenderer decalRenderer;

        LayerMask mask = 7;

        private void Update()
        {
            if (!targetCam || !decalTransform)
            {
                return;
            }
            
            Vector3 forward = targetCam.transform.forward;

            // ~mask inverts the layer bits, so the ray hits every layer except those set in mask.
            if (!Physics.Raycast(targetCam.transform.position, forward, out RaycastHit hit, 1000f, ~mask))
            {
                decalRenderer.enabled = false;
                return;
            }

            decalRenderer.enabled = true;

            decalTransform.position = hit.point;
            
            float distanceToHit = hit.distance;
            
            // The far plane follows the hit distance, and the frustum corners below are computed
            // at that plane.
            targetCam.farClipPlane = distanceToHit;
            
            Vector3[] frustumCorners = new Vector3[4];
            targetCam.CalculateFrustumCorners(
                new Rect(0, 0, 1, 1),
                targetCam.farClipPlane,
                Camera.MonoOrStereoscopicEye.Mono,
                frustumCorners
            );
            
            // Unity returns the corners as bottom-left, top-left, top-right, bottom-right, so
            // corners 0 to 1 span the frustum's height and 1 to 2 its width at the hit distance.
            float scaleX = Vector3.Distance(frustumCorners[0], frustumCorners[1]);
            float scaleZ = Vector3.Distance(frustumCorners[2], frustumCorners[1]);
            
            //Cache our parent
            Transform parent = decalTransform.parent;
            // Unparenting first makes localScale equal world scale, and reassigning the parent
            // keeps that world scale, so the decal matches the frustum whatever its parent's
            // scale. Z takes the larger of the two sizes.
            decalTransform.transform.parent = null;
            decalTransform.localScale = new Vector3(scaleZ, scaleX, Mathf.Max(scaleZ, scaleX));
            decalTransform.parent = parent;
            
            Debug.DrawLine(targetCam.transform.position, hit.point,Color.red);
        }
    }
}
