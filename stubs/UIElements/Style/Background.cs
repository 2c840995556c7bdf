// Stand-in for Unity's UnityEngine.UIElements.Background (UI Toolkit): a background image: texture, sprite, render texture or vector image.
using System;

namespace UnityEngine.UIElements
{
    /// <summary>
    /// The four image properties are independent here, whereas in Unity setting one clears the
    /// others. When several are set, GetSelectedImage prefers texture, then sprite, then render
    /// texture, then vector image.
    /// </summary>
    public struct Background : IEquatable<Background>
    {
        public Texture2D texture { get; set; }
        public Sprite sprite { get; set; }
        public RenderTexture renderTexture { get; set; }
        public VectorImage vectorImage { get; set; }

        public static Background FromTexture2D(Texture2D t) => new Background { texture = t };
        public static Background FromSprite(Sprite s) => new Background { sprite = s };
        public static Background FromRenderTexture(RenderTexture rt) => new Background { renderTexture = rt };
        public static Background FromVectorImage(VectorImage vi) => new Background { vectorImage = vi };

        public Object GetSelectedImage()
        {
            if (texture != null) return texture;
            if (sprite != null) return sprite;
            if (renderTexture != null) return renderTexture;
            return vectorImage;
        }

        public bool IsEmpty() => GetSelectedImage() == null;

        public static bool operator ==(Background lhs, Background rhs) => lhs.Equals(rhs);
        public static bool operator !=(Background lhs, Background rhs) => !lhs.Equals(rhs);
        public bool Equals(Background other) => texture == other.texture && sprite == other.sprite && renderTexture == other.renderTexture && vectorImage == other.vectorImage;
        public override bool Equals(object obj) => obj is Background other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(texture, sprite, renderTexture, vectorImage);
    }
}
