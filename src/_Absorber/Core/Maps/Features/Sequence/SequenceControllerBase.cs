/*
 * Keeps a three-slot window of previous, current and next image metadata over an image sequence
 * and slides it one step at a time. Subclasses supply the sequence lookups, image URLs, location,
 * azimuth and the map move. Each move shifts the known neighbour into the current slot, then
 * starts the map move and the lookup of the new far neighbour together.
 */
using System.Threading;
using _Absorber.Core.Maps.Locations;
using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Maps.Features.Sequence
{
    // ISequenceController and ISequenceController<T> are declared in ISequenceController.cs.

    public abstract class SequenceControllerBase<T> : ISequenceController<T>
    {
        public virtual T? CurrentImageMetadata { get; protected set; }
        public virtual T? NextImageMetadata { get; protected set; }
        public virtual T? PreviousImageMetadata { get; protected set; }
        /// <summary>
        /// The base class only steps this up or down by one per completed shift; any other value
        /// comes from a subclass through the protected setter.
        /// </summary>
        public virtual int CurrentSequencePosition { get; protected set; }

        public abstract bool IsAtEndOfSequence { get; }
        public abstract bool IsAtStartOfSequence { get; }

        /// <summary>
        /// Loads a sequence. This can be slow. Try and keep this on a different thread if possible.
        /// </summary>
        public abstract UniTask LoadSequence(T imageMetadata, CancellationToken token = default);

        public abstract UniTask<T?> GetNextMetadataInSequence(T imageMetadata, CancellationToken token = default);

        public abstract UniTask<T?> GetPreviousMetadataInSequence(T imageMetadata, CancellationToken token = default);

        /// <summary>
        /// Returns without changes while NextImageMetadata is null, which includes the time until
        /// the previous move's prefetch resolves, so repeated calls advance at most one step until
        /// the next image is known. Example: previous A, current B, next C at position 3 becomes
        /// previous B, current C, next empty at position 4. Next is then filled with what
        /// GetNextMetadataInSequence returns for C, which is null at the end of the sequence.
        /// </summary>
        public async UniTask MoveToNextImage(CancellationToken token = default)
        {
            if(NextImageMetadata == null) return;
            PreviousImageMetadata = CurrentImageMetadata;
            CurrentImageMetadata = NextImageMetadata;
            NextImageMetadata = default;
            CurrentSequencePosition++;
            var moveMapToImageTask = MoveMapToCurrentImage(token);
            // NextImageMetadata stays empty until the lookup of the image after the new current one
            // resolves and fills it; the map move and this prefetch run concurrently.
            var loadImageTask = GetNextMetadataInSequence(CurrentImageMetadata, token)
                .ContinueWith(t => NextImageMetadata = t);
            
            await UniTask.WhenAll(moveMapToImageTask, loadImageTask);
        }
        
        /// <summary>
        /// Mirrors MoveToNextImage: the old current image becomes the next slot, the position drops
        /// by one, and the prefetch fills PreviousImageMetadata from GetPreviousMetadataInSequence.
        /// </summary>
        public async UniTask MoveToPreviousImage(CancellationToken token = default)
        {
            if(PreviousImageMetadata == null) return;
            NextImageMetadata = CurrentImageMetadata;
            CurrentImageMetadata = PreviousImageMetadata;
            PreviousImageMetadata = default;
            CurrentSequencePosition--;
            var moveMapToImageTask = MoveMapToCurrentImage(token);
            var loadImageTask = GetPreviousMetadataInSequence(CurrentImageMetadata, token)
                .ContinueWith(t => PreviousImageMetadata = t);

            await UniTask.WhenAll(moveMapToImageTask, loadImageTask);
        }

        public abstract UniTask LoadSequence(string imageId, string sequenceId, CancellationToken token = default);
        public abstract UniTask<string> GetCurrentImageUrl(CancellationToken token = default);
        public abstract UniTask<string> GetNextImageUrl(CancellationToken token = default);
        public abstract UniTask<string> GetPreviousImageUrl(CancellationToken token = default);

        public abstract Location GetCurrentImageLocation();
        public abstract float GetCurrentImageAzimuth();
        
        protected abstract UniTask MoveMapToCurrentImage(CancellationToken token = default);
    }
}
