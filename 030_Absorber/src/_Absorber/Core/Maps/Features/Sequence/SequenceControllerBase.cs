using System.Threading;
using _Absorber.Core.Maps.Locations;
using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Maps.Features.Sequence
{
    /// <summary>
    /// Sequence controllers are used to take a sequence of image metadata and move the application forwards and
    /// backwards through the sequence, changing the current and next image metadata as it goes.
    /// The first image in the sequence is the <b>needed first image</b>, and the rest of the sequence should be pre-loaded
    /// by relying on the the current image getting updated to the next one, and then pre-fetching the next image again.
    /// </summary>
    public interface ISequenceController
    {
        public bool IsAtStartOfSequence { get; }
        public bool IsAtEndOfSequence { get; }

        public UniTask LoadSequence(string imageId, string sequenceId, CancellationToken token = default);

        public UniTask<string> GetCurrentImageUrl(CancellationToken token = default);
        public UniTask<string> GetNextImageUrl(CancellationToken token = default);
        public UniTask<string> GetPreviousImageUrl(CancellationToken token = default);

        public Location GetCurrentImageLocation();
        public float GetCurrentImageAzimuth();
    }
    
    public interface ISequenceController<T> : ISequenceController
    {
        public T? CurrentImageMetadata { get; }
        public T? NextImageMetadata { get; }
        
        public T? PreviousImageMetadata { get; }
        
        public int CurrentSequencePosition { get; }

        /// <summary>
        /// Hides the string-based overload; implementers supply both, one from metadata and one
        /// from ids.
        /// </summary>
        new public UniTask LoadSequence(T imageMetadata, CancellationToken token = default);
        
        public UniTask<T?> GetNextMetadataInSequence(T imageMetadata, CancellationToken token = default);

        public UniTask<T?> GetPreviousMetadataInSequence(T imageMetadata, CancellationToken token = default);

        public UniTask MoveToNextImage(CancellationToken token = default);
        
        public UniTask MoveToPreviousImage(CancellationToken token = default);
    }
    
    public abstract class SequenceControllerBase<T> : ISequenceController<T>
    {
        public virtual T? CurrentImageMetadata { get; protected set; }
        public virtual T? NextImageMetadata { get; protected set; }
        public virtual T? PreviousImageMetadata { get; protected set; }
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
        /// A null next entry marks the end of the sequence and makes this a no-op. The pointers
        /// shift before the map move, so MoveMapToCurrentImage already sees the new current image.
        /// </summary>
        public async UniTask MoveToNextImage(CancellationToken token = default)
        {
            if(NextImageMetadata == null) return;
            PreviousImageMetadata = CurrentImageMetadata;
            CurrentImageMetadata = NextImageMetadata;
            CurrentSequencePosition++;
            var moveMapToImageTask = MoveMapToCurrentImage(token);
            // NextImageMetadata still holds the new current image here, so the lookup fetches the
            // one after it and then overwrites Next once it resolves; the map move and this
            // prefetch run concurrently.
            var loadImageTask = GetNextMetadataInSequence(NextImageMetadata, token)
                .ContinueWith(t => NextImageMetadata = t);
            
            await UniTask.WhenAll(moveMapToImageTask, loadImageTask);
        }
        
        /// <summary>
        /// Exact mirror of MoveToNextImage: a null previous entry is a no-op, and Previous is
        /// refetched from the new current image.
        /// </summary>
        public async UniTask MoveToPreviousImage(CancellationToken token = default)
        {
            if(PreviousImageMetadata == null) return;
            NextImageMetadata = CurrentImageMetadata;
            CurrentImageMetadata = PreviousImageMetadata;
            CurrentSequencePosition--;
            var moveMapToImageTask = MoveMapToCurrentImage(token);
            var loadImageTask = GetPreviousMetadataInSequence(PreviousImageMetadata, token)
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
