/*
 * Walks an ordered image sequence. Load it by image and sequence id, then read the current, next
 * or previous image URL and step forward or back. The position, start and end properties tell
 * where you are.
 */
using System.Threading;
using _Absorber.Core.Maps.Locations;
using Cysharp.Threading.Tasks;

namespace _Absorber.Core.Maps.Features.Sequence
{
    public interface ISequenceController
    {
        /// <summary>
        /// The position within the loaded sequence; check IsAtEndOfSequence or IsAtStartOfSequence
        /// before stepping past either end.
        /// </summary>
        int CurrentSequencePosition { get; }
        bool IsAtEndOfSequence { get; }
        bool IsAtStartOfSequence { get; }
        
        /// <summary>
        /// Each async member here defaults its token to default, which never cancels.
        /// </summary>
        public UniTask LoadSequence(string imageId, string sequenceId, CancellationToken token = default);
        public UniTask<string> GetCurrentImageUrl(CancellationToken token = default);
        public UniTask<string> GetNextImageUrl(CancellationToken token = default);
        public UniTask<string> GetPreviousImageUrl(CancellationToken token = default);
        public UniTask MoveToNextImage(CancellationToken token = default);
        public UniTask MoveToPreviousImage(CancellationToken token = default);
        public Location GetCurrentImageLocation();
        public float GetCurrentImageAzimuth();
    }

    /// <summary>
    /// The generic form adds typed metadata for the current, next and previous images, and can load
    /// a sequence from a metadata value.
    /// </summary>
    public interface ISequenceController<T> : ISequenceController
    {
        T CurrentImageMetadata { get; }
        T NextImageMetadata { get; }
        T PreviousImageMetadata { get; }

        public UniTask LoadSequence(T imageMetadata, CancellationToken token = default);
        /// <summary>
        /// These lookups take the starting metadata as an argument, so they can look up neighbours
        /// of any image, not only the current one.
        /// </summary>
        public UniTask<T> GetNextMetadataInSequence(T imageMetadata, CancellationToken token = default);
        public UniTask<T> GetPreviousMetadataInSequence(T imageMetadata, CancellationToken token = default);
    }
}
