// Stand-in for the Isar remote-rendering SDK's render configuration of a connection (streaming SDK): what the remote side renders.
using System;

namespace CalriNia.Isar.Native
{
    [Serializable]
    public struct IsarRenderConfig
    {
        public int width;
        public int height;
        public int numViews;
        /// <summary>1 when a depth buffer is streamed.</summary>
        public int depthEnabled;
    }
}
