/*
 * Holds one panorama texture with a heading and a rotation, and extracts a view from it as a new
 * texture. The three extraction overloads take a texture and camera heading, a texture alone, or
 * nothing.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace _Absorber.Core.Maps.Features.Sequence
{
    public interface IPanoramaProcessor
    {
        void SetPano(Texture2D image);
        void ClearPano();
        void SetPanoHeading(float heading);
        void SetPanoRotation(Quaternion rotation);
        UniTask<Texture2D> ExtractImageFromPano(Texture2D panoTexture, Quaternion cameraHeading);
        UniTask<Texture2D> ExtractImageFromPano(Texture2D panoTexture);
        UniTask<Texture2D> ExtractImageFromPano();
    }
}
