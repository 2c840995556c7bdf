/*
 * Shows a street-level image point. On creation it reads the feature's id, compass angle and
 * panorama flag, turns the forward marker, and picks the panorama or flat mesh. It also keeps an
 * image requester and a cancellation source tied to the object's destruction. GetImageAtPoint
 * downloads through that requester and returns null if the visualization is killed while it waits.
 * After KillVisualization disposes the requester, GetImageAtPoint logs an error and returns null,
 * and GetResponseSchema returns null.
 */
using System.Threading;
using _Absorber.Core.Extensions;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Maps.Locations;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using _Absorber.Infrastructure.Maps.Mapillary.ImageRequester;
using _Absorber.Infrastructure.Managers.ApplicationSettings;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using Cysharp.Threading.Tasks;
using NetTopologySuite.Features;
using UnityEngine;
using UnityEngine.Rendering;

namespace _Absorber.Infrastructure.Maps.GeoJson.Impl
{
    [AbsLog]
    public partial class MapillaryImagePointVisualizer : FeatureObjectVisualizer
    {
        private string _id;

        [SerializeField]
        private Transform forwardVisual;

        [SerializeField]
        private GameObject imageMesh;

        [SerializeField]
        private GameObject panoMesh;

        private MapillaryImageRequester _requester;
        private CancellationTokenSource _cts;

        public Quaternion ForwardRotation => forwardVisual.localRotation;
        protected override void CreateVisualization(IFeature feature)
        {
            feature.Attributes.TryGetValue("id", out object idObj);
            _id = idObj?.ToString();

            gameObject.name = "MapillaryImageID:" + _id;
            if(_id != null)
                _requester = new MapillaryImageRequester(_id, ApplicationSettingsManager.Instance.CurrentOnlineStatus == ApplicationSettingsManager.OnlineStatus.Connected);

            // Linking to destroyCancellationToken means destroying the object also cancels pending
            // downloads.
            _cts = CancellationTokenSource.CreateLinkedTokenSource(destroyCancellationToken);

            // A missing or unparsable compass angle leaves the forward marker's previous rotation
            // in place.
            if (feature.Attributes.TryGetValue("compass_angle", out string angleString) && float.TryParse(angleString, out float angle))
                forwardVisual.localRotation = Quaternion.Euler(0, angle, 0);

            // Only an is_pano attribute that parses as true selects the panorama mesh; anything
            // else shows the flat image mesh.
            bool isPano = feature.Attributes.TryGetValue("is_pano", out string panoString) && bool.TryParse(panoString, out bool isPanoBool) && isPanoBool;
            panoMesh.SetActive(isPano);
            imageMesh.SetActive(!isPano);
        }

        protected override void KillVisualization()
        {
            _id = null;
            gameObject.name = "InactiveMapillaryImageFeature";
            _requester?.Dispose();
            _requester = null;
            // Cancelling here makes a GetImageAtPoint call that is still waiting return null.
            _cts?.Cancel();
            _cts = null;
        }

        protected override void UpdateVisualizationGeometry()
        {
        }

        public async UniTask<Texture2D> GetImageAtPoint()
        {
            if (_cts == null || _id == null || _requester == null)
            {
                Logger.Error(this, "Attempted to download an image for an inactive visualization");
                return null;
            }

            // Kept in a local so that a KillVisualization during the await, which nulls _cts, can
            // still be detected through this source.
            CancellationTokenSource cts = _cts;
            (bool canceled, Texture2D result) = await _requester.DownloadImage().AttachExternalCancellation(cts.Token).SuppressCancellationThrow();

            // The texture is dropped if the wait was cancelled, or if cancellation was requested
            // just as the download finished.
            return canceled || cts.IsCancellationRequested ? null : result;
        }

        public async UniTask<MapillaryImageRequester.ResponseSchema> GetResponseSchema()
        {
            if (_requester == null)
                return null;

            return await _requester.GetContentUrlFromApi();
        }

        public float? GetImageRotation() => _requester?.GetImageAzimuth();
        public float? GetAspectRatio() => _requester?.GetAspectRatio();

        /// <summary>
        /// Static variant that creates a throwaway requester with the online flag set to true and
        /// disposes it when the download ends.
        /// </summary>
        public static async UniTask<Texture2D> GetImageAtPoint(string id)
        {
            using MapillaryImageRequester requester = new MapillaryImageRequester(id, true);
            return await requester.DownloadImage();
        }
    }
}
