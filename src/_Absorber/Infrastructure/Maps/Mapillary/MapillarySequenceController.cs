/*
 * Tracks the images of one Mapillary sequence. LoadSequence fetches the whole sequence through
 * MapillarySequenceRequester, stores it in the list, and sets CurrentSequencePosition to the index
 * of the starting image. The current, next and previous metadata and URLs are read from that list
 * by position and are null outside its bounds. GetNextMetadataInSequence and
 * GetPreviousMetadataInSequence instead search the list by image id and leave the position
 * untouched. MoveMapToCurrentImage asks the server to pan the shared map to the current image and
 * then waits for the map animation to settle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Sequence;
using _Absorber.Core.Maps.Locations;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using ZLinq;
using ZLogger;

namespace _Absorber.Infrastructure.Maps.Mapillary
{
    [Serializable]
    [AbsLog]
    public class MapillarySequenceController : SequenceControllerBase<ImageRequester.MapillaryImageRequester.ResponseSchema>
    {
        /// <summary>
        /// Replaced as a whole on each successful load and kept in the order the API returns.
        /// </summary>
        public List<ImageRequester.MapillaryImageRequester.ResponseSchema>
            sequence = new List<ImageRequester.MapillaryImageRequester.ResponseSchema>();

        public override ImageRequester.MapillaryImageRequester.ResponseSchema CurrentImageMetadata
        {
            get
            {
                // The bounds check also covers an empty list and a position that was never set.
                // Example: with Count 0, every position gives null.
                if (CurrentSequencePosition < 0 || CurrentSequencePosition >= sequence.Count)
                {
                    return null;
                }
                
                return sequence[CurrentSequencePosition];
            }
            // The setter is empty, so any assignment is discarded and the value always comes from
            // the list and the position.
            protected set { }
        }

        public override ImageRequester.MapillaryImageRequester.ResponseSchema NextImageMetadata
        {
            get
            {
                // At the last index, position + 1 equals Count, so the result is null.
                if (CurrentSequencePosition + 1 < 0 || CurrentSequencePosition + 1 >= sequence.Count)
                {
                    return null;
                }
                
                return sequence[CurrentSequencePosition + 1];
            }
            protected set { }
        }

        public override ImageRequester.MapillaryImageRequester.ResponseSchema PreviousImageMetadata
        {
            get
            {
                if (CurrentSequencePosition - 1 < 0 || CurrentSequencePosition - 1 >= sequence.Count)
                {
                    return null;
                }

                return sequence[CurrentSequencePosition - 1];
            }
            protected set { }
        }

        public override async UniTask LoadSequence(ImageRequester.MapillaryImageRequester.ResponseSchema imageMetadata,
            CancellationToken token = default(CancellationToken))
        {
            // Logs the problem and leaves the existing list and position unchanged.
            if (imageMetadata.SequenceId is null)
            {

                Logger.ZLogError($"Image Metadata does not contain a sequence id! {imageMetadata}");
                return;
            }

            var sequenceRequester = new ImageRequester.MapillarySequenceRequester(imageMetadata.SequenceId);

            // The token can abandon the await, and SuppressCancellationThrow reports cancellation
            // through IsCanceled instead of throwing. A cancelled load changes nothing.
            var resp = await sequenceRequester.GetSequenceFromApi().AttachExternalCancellation(token)
                .SuppressCancellationThrow();

            if (resp.IsCanceled)
            {
                return;
            }
            
            if (resp.Result is null)
            {
                Logger.ZLogWarning($"Failed to parse response from sequence API: {resp}");
                return;
            }

            // The new list replaces the old one before the starting image is searched for.
            sequence = resp.Result.ToList();
            // If no entry matches, CurrentSequencePosition keeps its earlier value, which may now
            // point at a different image or fall out of range so the getters return null.
            for (var i = 0; i < sequence.Count; i++)
            {
                if (sequence[i]?.ImageId == imageMetadata.ImageId)
                {
                    CurrentSequencePosition = i;
                    Logger.ZLogDebug($"Starting at position {i} of {sequence.Count}!");
                    break;
                }
            }
        }

        public override UniTask<ImageRequester.MapillaryImageRequester.ResponseSchema> GetNextMetadataInSequence(
            ImageRequester.MapillaryImageRequester.ResponseSchema imageMetadata,
            CancellationToken token = default(CancellationToken))
        {
            // A null input or a missing id returns the current image instead of searching.
            if (imageMetadata?.ImageId is null)
            {
                return UniTask.FromResult<ImageRequester.MapillaryImageRequester.ResponseSchema>(CurrentImageMetadata);
            }

            // The index starts at 0, so an id that is not in the list yields sequence[0]. Example
            // with 3 images: an id at index 1 gives sequence[2], an id at index 2 gives 3, which
            // is not below 3, so the current image is returned. An empty list also returns the
            // current image.
            var curPointIndex = 0;

            for (var i = 0; i < sequence.Count; i++)
            {
                if (sequence[i]?.ImageId == imageMetadata.ImageId)
                {
                    curPointIndex = i + 1;
                    break;
                }
            }

            if (curPointIndex >= sequence.Count) //if there isnt another point up in the sequence, dont change
            {
                return UniTask.FromResult<ImageRequester.MapillaryImageRequester.ResponseSchema>(CurrentImageMetadata);
            }

            return UniTask.FromResult<ImageRequester.MapillaryImageRequester.ResponseSchema>(curPointIndex >=
                sequence.Count
                ? null
                : sequence[curPointIndex]);
        }

        public override UniTask<ImageRequester.MapillaryImageRequester.ResponseSchema> GetPreviousMetadataInSequence(
            ImageRequester.MapillaryImageRequester.ResponseSchema imageMetadata,
            CancellationToken token = default(CancellationToken))
        {
            if (imageMetadata?.ImageId is null)
            {
                return UniTask.FromResult<ImageRequester.MapillaryImageRequester.ResponseSchema>(CurrentImageMetadata);
            }

            // An id that is not found yields sequence[0], and an id at index 0 becomes -1 and
            // returns null. With an empty list, 0 is not below Count, so the current image is
            // returned.
            var curPointIndex = 0;

            for (var i = 0; i < sequence.Count; i++)
            {
                if (sequence[i].ImageId == imageMetadata.ImageId)
                {
                    curPointIndex = i - 1;
                    break;
                }
            }

            if (curPointIndex >= sequence.Count)
            {
                return UniTask.FromResult<ImageRequester.MapillaryImageRequester.ResponseSchema>(CurrentImageMetadata);
            }

            return UniTask.FromResult<ImageRequester.MapillaryImageRequester.ResponseSchema>(curPointIndex < 0
                ? null
                : sequence[curPointIndex]);
        }

        /// <summary>
        /// With an empty list, Count - 1 is -1, so IsAtEndOfSequence is true only when the position
        /// is -1.
        /// </summary>
        public override bool IsAtEndOfSequence => CurrentSequencePosition == sequence.Count - 1;
        public override bool IsAtStartOfSequence => CurrentSequencePosition == 0;

        public override async UniTask LoadSequence(string imageId, string sequenceId,
            CancellationToken token = default(CancellationToken))
        {
            // Builds metadata holding only the two ids, which is all the other overload needs to
            // fetch the sequence and find the start.
            ImageRequester.MapillaryImageRequester.ResponseSchema
                asc = new ImageRequester.MapillaryImageRequester.ResponseSchema { ImageId = imageId, SequenceId = sequenceId };
            await LoadSequence(asc, token);
        }


        /// <summary>
        /// The result is available at once and the token is not used. Null comes back when there is
        /// no current image or no URL.
        /// </summary>
        public override UniTask<string> GetCurrentImageUrl(CancellationToken token = default(CancellationToken))
        {
            return UniTask.FromResult(CurrentImageMetadata?.ImageUrl);
        }

        public override UniTask<string> GetNextImageUrl(CancellationToken token = default(CancellationToken))
        {
            return UniTask.FromResult(NextImageMetadata?.ImageUrl);
        }

        public override UniTask<string> GetPreviousImageUrl(CancellationToken token = default(CancellationToken))
        {
            return UniTask.FromResult(PreviousImageMetadata?.ImageUrl);
        }

        public override Location GetCurrentImageLocation()
        {
            // Coordinates are read as longitude and then latitude, as in MapillaryExtensions.
            var coordinates = CurrentImageMetadata?.Geometry?.Coordinates;
            if (coordinates is not null)
            {
                return new Location
                {
                    Longitude = coordinates[0],
                    Latitude = coordinates[1]
                };
            }

            return null;
        }

        public override float GetCurrentImageAzimuth()
        {
            // Returns 0 when there is no current image or it has no compass rotation.
            return (float)(CurrentImageMetadata?.ImageCompassRotation ?? 0);
        }


        protected override async UniTask MoveMapToCurrentImage(
            CancellationToken token = default(CancellationToken))
        {
            if (CurrentImageMetadata?.Geometry is null)
            {
                return;
            }

            var currentGeom = CurrentImageMetadata.Geometry;
            // The comparison is exact and case-sensitive, unlike the case-insensitive check in
            // MapillaryExtensions.
            if (currentGeom.Type != "Point")
            {
                Logger.ZLogWarning($"Got a non point geometry for a map move! This is odd: {currentGeom.Type}");
                return;
            }

            var long1 = currentGeom.Coordinates[0];
            var lat1 = currentGeom.Coordinates[1];
            // The current zoom is passed so that only the map centre changes.
            ActiveMap.ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(lat1, long1,
                ActiveMap.ActiveMap.Current.GetZoomLevel(), true);
            //this waits for map initiated animations to finish before broadcasting potential mismatch data.
            await UniTask.Delay(500, cancellationToken: token);
            
            // Polls until the map stops animating, so the whole wait lasts at least 600 ms. A
            // cancelled token ends these waits with an OperationCanceledException.
            await UniTask.WaitUntil(() => !ActiveMap.ActiveMap.Current.IsMapAnimating, cancellationToken: token);
            //just in case! 
            await UniTask.Delay(100, cancellationToken: token);
        }


        #region Logging

        static Microsoft.Extensions.Logging.ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// The logger is created only on first access.
        /// </summary>
        private static System.Lazy<ILogger> _loggerLazy =
            new System.Lazy<ILogger>(() => ZLog.GetLogger<MapillarySequenceController>());

        #endregion

        /// <summary>
        /// invoked when the app goes into playmode, re initializes the loggers so that the class gets the updated settings,
        /// </summary>
        [UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Replacing a Lazy that has already been used makes the next access build a new logger
            // with the current settings, even when static fields survive entering play mode.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new System.Lazy<ILogger>(() => ZLog.GetLogger<MapillarySequenceController>());
            }
        }
    }
}
