/*
 * Shows a render texture on this object's renderer and scales the object so it fills a camera's
 * view at a given distance.
 */
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.VideoPlayer
{
    public class VideoBlitWindow : MonoBehaviour
    {
        [SerializeField] private Material baseMat;
        [SerializeField] private RenderTexture rendText;

        private void Start()
        {
            // Copying the material keeps the shared baseMat unchanged.
            var tempMat = new Material(baseMat);
            tempMat.mainTexture = rendText;
            GetComponent<Renderer>().material = tempMat;
        }

        public void UpdateFrustrum(float fov, float aspectRatio, float distToCam)
        {
            // Frustum height at distance d is 2·d·tan(fov/2); for fov 60 and d 1, height is about
            // 1.155, and with aspect 16/9 width is about 2.05.
            float height                 = 2 * distToCam * Mathf.Tan(fov * .5f * Mathf.Deg2Rad);
            float width                  = height * aspectRatio;
            transform.localScale = new Vector3(width, height, 1);
        }
    }
}
