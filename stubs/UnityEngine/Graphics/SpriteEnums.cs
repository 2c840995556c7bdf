// Stand-in for Unity's sprite enums (core module): SpriteMeshType, SpritePackingMode, SpriteDrawMode.
namespace UnityEngine
{
    public enum SpriteMeshType { FullRect = 0, Tight = 1 }

    public enum SpritePackingMode { Tight = 0, Rectangle = 1 }

    public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }
}
