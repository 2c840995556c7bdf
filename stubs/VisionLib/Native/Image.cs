// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.API.Native.Image (model tracking SDK): an RGBA image wrapping caller memory.
using System;

namespace Visometry.VisionLib.SDK.Core.API.Native
{
    public class Image
    {
        private Image(IntPtr buffer, int width, int height)
        {
            Buffer = buffer;
            Width = width;
            Height = height;
        }

        public IntPtr Buffer { get; }
        public int Width { get; }
        public int Height { get; }

        public static Image CreateFromBuffer(IntPtr buffer, int width, int height) => new Image(buffer, width, height);
    }
}
