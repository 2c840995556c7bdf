// Stand-in for Unity's UnityEngine.UIElements.BackgroundSize (UI Toolkit): the background-size of an element.
using System;

namespace UnityEngine.UIElements
{
    public struct BackgroundSize : IEquatable<BackgroundSize>
    {
        public BackgroundSize(BackgroundSizeType sizeType)
        {
            this.sizeType = sizeType;
            x = Length.Auto();
            y = Length.Auto();
        }

        public BackgroundSize(Length sizeX, Length sizeY)
        {
            sizeType = BackgroundSizeType.Length;
            x = sizeX;
            y = sizeY;
        }

        public BackgroundSizeType sizeType { get; set; }
        public Length x { get; set; }
        public Length y { get; set; }

        public static bool operator ==(BackgroundSize lhs, BackgroundSize rhs) => lhs.Equals(rhs);
        public static bool operator !=(BackgroundSize lhs, BackgroundSize rhs) => !lhs.Equals(rhs);
        public bool Equals(BackgroundSize other) => sizeType == other.sizeType && x == other.x && y == other.y;
        public override bool Equals(object obj) => obj is BackgroundSize other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(sizeType, x, y);
    }
}
