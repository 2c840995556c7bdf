// Stand-in for Unity's UnityEngine.RenderTextureMemoryless (core module): which render texture buffers live only in tile memory.
using System;

namespace UnityEngine
{
    [Flags]
    public enum RenderTextureMemoryless
    {
        None = 0,
        Color = 1,
        Depth = 2,
        MSAA = 4
    }
}
