// Stand-in for VisionLib's Visometry.VisionLib.SDK.Core.API.Native.IntrinsicData (model tracking SDK): camera intrinsics, focal lengths and principal point as fractions of the image size.
namespace Visometry.VisionLib.SDK.Core.API.Native
{
    public class IntrinsicData
    {
        private readonly int _width;
        private readonly int _height;

        public IntrinsicData(int width, int height, double fxNorm, double fyNorm, double cxNorm, double cyNorm, double skewNorm)
        {
            _width = width;
            _height = height;
            FxNorm = fxNorm;
            FyNorm = fyNorm;
            CxNorm = cxNorm;
            CyNorm = cyNorm;
            SkewNorm = skewNorm;
        }

        public double FxNorm { get; }
        public double FyNorm { get; }
        public double CxNorm { get; }
        public double CyNorm { get; }
        public double SkewNorm { get; }

        public int GetWidth() => _width;

        public int GetHeight() => _height;
    }
}
