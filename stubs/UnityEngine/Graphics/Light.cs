// Stand-in for Unity's UnityEngine.Light (core module): light settings as data; nothing is lit.
namespace UnityEngine
{
    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public float spotAngle { get; set; } = 30f;
        public float innerSpotAngle { get; set; } = 21.8f;
        public float colorTemperature { get; set; } = 6570f;
        public bool useColorTemperature { get; set; }
        public float bounceIntensity { get; set; } = 1f;
        public LightShadows shadows { get; set; }
        public float shadowStrength { get; set; } = 1f;
        public float shadowBias { get; set; } = 0.05f;
        public float shadowNormalBias { get; set; } = 0.4f;
        public int cullingMask { get; set; } = -1;
        public LightRenderMode renderMode { get; set; }
        public Texture cookie { get; set; }
        public float cookieSize { get; set; } = 10f;
        public uint renderingLayerMask { get; set; } = 1;
    }

    public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3, Rectangle = 3, Disc = 4 }

    public enum LightShadows { None = 0, Hard = 1, Soft = 2 }

    public enum LightRenderMode { Auto = 0, ForcePixel = 1, ForceVertex = 2 }
}
