/*
 * For a map-located object, returns an image URL synchronously. It also returns, asynchronously,
 * the image's location, header text, panorama flag and aspect ratio, which is nullable so that a
 * missing value comes back as null.
 */
using _Absorber.Core.Maps.Locations;
using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Maps.Locatable.LocatableUtils
{
    public interface IMapLocatableImageUrlBuilder
    {
        public string GetUrlForMapLocatableImage(IMapLocatable locatable);
        UniTask<Location> GetLocationForMapLocatableImage(IMapLocatable locatable);
        UniTask<float?> GetImageAspectRatioFromMetadata(IMapLocatable locatable);
        UniTask<bool> GetIfImageIsPanoFromMetadata(IMapLocatable locatable);
        UniTask<string> GetImageHeaderTextForMapLocatableImage(IMapLocatable locatable);

    }
}
