// Stand-in for Unity's UnityEngine.Canvas (UI module): render mode, scale and sorting as data; no drawing or layout.
using System;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();

        public static event WillRenderCanvases willRenderCanvases;
        public static event WillRenderCanvases preWillRenderCanvases;

        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float planeDistance { get; set; } = 100f;
        public float scaleFactor { get; set; } = 1f;
        public float referencePixelsPerUnit { get; set; } = 100f;
        public bool overrideSorting { get; set; }
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>
        /// Fixed at 0 here, unlike Unity, where it reports the canvas's actual render order.
        /// </summary>
        public int renderOrder => 0;
        public int targetDisplay { get; set; }
        public bool pixelPerfect { get; set; }
        public bool overridePixelPerfect { get; set; }
        public bool vertexColorAlwaysGammaSpace { get; set; }
        public AdditionalCanvasShaderChannels additionalShaderChannels { get; set; }
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }
        /// <summary>
        /// Always the full screen here, whatever the render mode or camera, unlike Unity, which
        /// uses the canvas's actual screen area.
        /// </summary>
        public Rect pixelRect => new Rect(0, 0, Screen.width, Screen.height);
        public float normalizedSortingGridSize { get; set; } = 0.1f;
        public int cachedSortingLayerValue => 0;
        public Vector2 renderingDisplaySize => new Vector2(Screen.width, Screen.height);

        public static void ForceUpdateCanvases()
        {
            preWillRenderCanvases?.Invoke();
            willRenderCanvases?.Invoke();
        }

        public static Material GetDefaultCanvasMaterial() => new Material(Shader.Find("UI/Default"));

        public static Material GetETC1SupportedCanvasMaterial() => GetDefaultCanvasMaterial();
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay = 0,
        ScreenSpaceCamera = 1,
        WorldSpace = 2
    }

    [Flags]
    public enum AdditionalCanvasShaderChannels
    {
        None = 0, TexCoord1 = 1, TexCoord2 = 2, TexCoord3 = 4, Normal = 8, Tangent = 16
    }
}
