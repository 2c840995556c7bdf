// Stand-in for Unity's UnityEngine.Camera (core module): projection and screen/viewport/world conversions with real math; renders nothing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public enum MonoOrStereoscopicEye { Left = 0, Right = 1, Mono = 2 }

        public enum StereoscopicEye { Left = 0, Right = 1 }

        public delegate void CameraCallback(Camera cam);

        public static CameraCallback onPreCull;
        public static CameraCallback onPreRender;
        public static CameraCallback onPostRender;

        float m_FieldOfView = 60f;
        float m_Near = 0.3f;
        float m_Far = 1000f;
        float m_OrthoSize = 5f;
        float m_Aspect = -1f;
        Rect m_Rect = new Rect(0, 0, 1, 1);
        Matrix4x4? m_Projection;
        Matrix4x4? m_WorldToCamera;

        public static Camera current { get; internal set; }

        public static Camera main
        {
            get
            {
                foreach (var c in AllEnabled())
                    if (c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        static IEnumerable<Camera> AllEnabled()
            => Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled);

        public static Camera[] allCameras => AllEnabled().ToArray();

        public static int allCamerasCount => AllEnabled().Count();

        public static int GetAllCameras(Camera[] cameras)
        {
            var all = allCameras;
            int n = Math.Min(all.Length, cameras.Length);
            Array.Copy(all, cameras, n);
            return n;
        }

        public float fieldOfView { get => m_FieldOfView; set { m_FieldOfView = value; } }
        public float nearClipPlane { get => m_Near; set => m_Near = value; }
        public float farClipPlane { get => m_Far; set => m_Far = value; }
        public bool orthographic { get; set; }
        public float orthographicSize { get => m_OrthoSize; set => m_OrthoSize = value; }
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public int eventMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public RenderTexture targetTexture { get; set; }
        public RenderTexture activeTexture => targetTexture;
        public int targetDisplay { get; set; }
        public bool allowHDR { get; set; } = true;
        public bool allowMSAA { get; set; } = true;
        public bool allowDynamicResolution { get; set; }
        public bool forceIntoRenderTexture { get; set; }
        public bool useOcclusionCulling { get; set; } = true;
        public bool usePhysicalProperties { get; set; }
        public float focalLength { get; set; } = 50f;
        public Vector2 sensorSize { get; set; } = new Vector2(36f, 24f);
        public Vector2 lensShift { get; set; }
        public DepthTextureMode depthTextureMode { get; set; }
        public TransparencySortMode transparencySortMode { get; set; }
        public Vector3 transparencySortAxis { get; set; } = new Vector3(0, 0, 1);
        public RenderingPath renderingPath { get; set; } = RenderingPath.UsePlayerSettings;
        /// <summary>
        /// Always Forward here; Unity reports the path actually in use, which can be a deferred
        /// one.
        /// </summary>
        public RenderingPath actualRenderingPath => RenderingPath.Forward;
        public CameraType cameraType { get; set; } = CameraType.Game;
        /// <summary>
        /// Always false here, and stereoActiveEye is always Mono; in Unity stereoEnabled is true
        /// while the camera renders in stereo through XR.
        /// </summary>
        public bool stereoEnabled => false;
        public float stereoSeparation { get; set; } = 0.022f;
        public float stereoConvergence { get; set; } = 10f;
        public StereoTargetEyeMask stereoTargetEye { get; set; } = StereoTargetEyeMask.Both;
        public MonoOrStereoscopicEye stereoActiveEye => MonoOrStereoscopicEye.Mono;
        public OpaqueSortMode opaqueSortMode { get; set; }
        public bool layerCullSpherical { get; set; }
        public float[] layerCullDistances { get; set; } = new float[32];
        public ulong overrideSceneCullingMask { get; set; }
        /// <summary>
        /// Always 0 here; Unity counts the command buffers attached to the camera.
        /// </summary>
        public int commandBufferCount => 0;

        public Rect rect { get => m_Rect; set => m_Rect = value; }

        public Rect pixelRect
        {
            get => new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height);
            set => m_Rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
        }

        public int pixelWidth => targetTexture != null ? targetTexture.width : (int)pixelRect.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : (int)pixelRect.height;
        public int scaledPixelWidth => pixelWidth;
        public int scaledPixelHeight => pixelHeight;

        public float aspect
        {
            get => m_Aspect > 0 ? m_Aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f);
            set => m_Aspect = value;
        }

        public void ResetAspect() => m_Aspect = -1f;

        /// <summary>
        /// Always zero here; Unity reports the camera's velocity from its movement between frames.
        /// </summary>
        public Vector3 velocity => Vector3.zero;

        public Matrix4x4 projectionMatrix
        {
            get => m_Projection ?? (orthographic
                ? Matrix4x4.Ortho(-m_OrthoSize * aspect, m_OrthoSize * aspect, -m_OrthoSize, m_OrthoSize, m_Near, m_Far)
                : Matrix4x4.Perspective(m_FieldOfView, aspect, m_Near, m_Far));
            set => m_Projection = value;
        }

        public Matrix4x4 nonJitteredProjectionMatrix { get => projectionMatrix; set => projectionMatrix = value; }

        public bool useJitteredProjectionMatrixForTransparentRendering { get; set; }

        public void ResetProjectionMatrix() => m_Projection = null;

        public Matrix4x4 worldToCameraMatrix
        {
            get => m_WorldToCamera ?? Matrix4x4.Scale(new Vector3(1, 1, -1)) * transform.worldToLocalMatrix;
            set => m_WorldToCamera = value;
        }

        public void ResetWorldToCameraMatrix() => m_WorldToCamera = null;

        public Matrix4x4 cameraToWorldMatrix => worldToCameraMatrix.inverse;

        /// <summary>
        /// Gives the current view-projection here; Unity returns the one from the previous frame.
        /// </summary>
        public Matrix4x4 previousViewProjectionMatrix => projectionMatrix * worldToCameraMatrix;

        public Matrix4x4 GetStereoViewMatrix(StereoscopicEye eye) => worldToCameraMatrix;

        public Matrix4x4 GetStereoProjectionMatrix(StereoscopicEye eye) => projectionMatrix;

        public Matrix4x4 GetStereoNonJitteredProjectionMatrix(StereoscopicEye eye) => projectionMatrix;

        /// <summary>
        /// The stereo setters and resets store nothing here, so the stereo getters above keep
        /// giving the mono view and projection; in Unity a set matrix is used for that eye until it
        /// is reset.
        /// </summary>
        public void SetStereoViewMatrix(StereoscopicEye eye, Matrix4x4 matrix) { }

        public void SetStereoProjectionMatrix(StereoscopicEye eye, Matrix4x4 matrix) { }

        public void ResetStereoProjectionMatrices() { }

        public void ResetStereoViewMatrices() { }

        // ---- conversions ----

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
            Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
            if (Math.Abs(clip.w) < 1e-12f) return new Vector3(0.5f, 0.5f, -view.z);
            return new Vector3(clip.x / clip.w * 0.5f + 0.5f, clip.y / clip.w * 0.5f + 0.5f, -view.z);
        }

        /// <summary>
        /// The eye argument is ignored here, as in every eye overload below; Unity uses that eye's
        /// stereo matrices when stereo is active.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 position, MonoOrStereoscopicEye eye) => WorldToViewportPoint(position);

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float ndcX = position.x * 2f - 1f, ndcY = position.y * 2f - 1f;
            Matrix4x4 invProj = projectionMatrix.inverse;
            Vector4 near = invProj * new Vector4(ndcX, ndcY, -1f, 1f);
            Vector3 dirView = new Vector3(near.x / near.w, near.y / near.w, near.z / near.w);
            Vector3 viewPoint;
            if (orthographic)
            {
                viewPoint = new Vector3(dirView.x, dirView.y, -position.z);
            }
            else
            {
                float scale = dirView.z != 0 ? -position.z / dirView.z : 0f;
                viewPoint = dirView * scale;
            }
            return cameraToWorldMatrix.MultiplyPoint3x4(viewPoint);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position, MonoOrStereoscopicEye eye) => ViewportToWorldPoint(position);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 v = WorldToViewportPoint(position);
            Rect pr = pixelRect;
            return new Vector3(pr.x + v.x * pr.width, pr.y + v.y * pr.height, v.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position, MonoOrStereoscopicEye eye) => WorldToScreenPoint(position);

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect pr = pixelRect;
            return new Vector3(pr.width != 0 ? (position.x - pr.x) / pr.width : 0, pr.height != 0 ? (position.y - pr.y) / pr.height : 0, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            Rect pr = pixelRect;
            return new Vector3(pr.x + position.x * pr.width, pr.y + position.y * pr.height, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Vector3 ScreenToWorldPoint(Vector3 position, MonoOrStereoscopicEye eye) => ScreenToWorldPoint(position);

        public Ray ViewportPointToRay(Vector3 pos)
        {
            Vector3 near = ViewportToWorldPoint(new Vector3(pos.x, pos.y, m_Near));
            Vector3 far = ViewportToWorldPoint(new Vector3(pos.x, pos.y, m_Near + 1f));
            return new Ray(near, far - near);
        }

        public Ray ViewportPointToRay(Vector3 pos, MonoOrStereoscopicEye eye) => ViewportPointToRay(pos);

        public Ray ScreenPointToRay(Vector3 pos) => ViewportPointToRay(ScreenToViewportPoint(pos));

        public Ray ScreenPointToRay(Vector3 pos, MonoOrStereoscopicEye eye) => ScreenPointToRay(pos);

        public void CalculateFrustumCorners(Rect viewport, float z, MonoOrStereoscopicEye eye, Vector3[] outCorners)
        {
            if (outCorners == null || outCorners.Length < 4) throw new ArgumentException("outCorners minimum size is 4");
            Vector2[] vp = { new Vector2(viewport.xMin, viewport.yMin), new Vector2(viewport.xMin, viewport.yMax), new Vector2(viewport.xMax, viewport.yMax), new Vector2(viewport.xMax, viewport.yMin) };
            for (int i = 0; i < 4; i++)
            {
                Vector3 w = ViewportToWorldPoint(new Vector3(vp[i].x, vp[i].y, z));
                outCorners[i] = transform.InverseTransformPoint(w);
            }
        }

        // ---- rendering (nothing is drawn) ----

        public void Render() { }
        /// <summary>
        /// Render and the other rendering calls here draw nothing, and SubmitRenderRequest always
        /// returns false; Unity renders the camera's view with them.
        /// </summary>
        public bool SubmitRenderRequest<RequestData>(RequestData renderRequest) => false;
        public void RenderWithShader(Shader shader, string replacementTag) { }
        public void SetReplacementShader(Shader shader, string replacementTag) { }
        public void ResetReplacementShader() { }
        public void CopyFrom(Camera other)
        {
            if (other == null) return;
            CopyEngineStateFrom(other);
        }
    }
}
