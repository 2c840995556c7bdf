/*
 * Record whose values are set only by its constructor, tying a time-markable step to a
 * description, a combined index and an optional screw group id.
 */
using CalriNia.Assembly.Attachments.Screws;
using CalriNia.Assembly.ModularSystem.Core.Definitions;

namespace CalriNia.Assembly.TimeMarkers
{
    [System.Serializable]
    public class TimeMarker
    {
        public string Description { get; private set; }
        public ITimeMarkableStep Step { get; private set; }
        public int CombinedIndex { get; private set; }
        
        public string ScrewGroupId { get; private set; }

        /// <summary>
        /// Without explicit values CombinedIndex is int.MinValue and ScrewGroupId is null.
        /// </summary>
        public TimeMarker(ITimeMarkableStep step, string description, int combinedIndex = int.MinValue, string screwGroupId = null)
        {
            Step = step;
            Description = description;
            CombinedIndex = combinedIndex;
            ScrewGroupId = screwGroupId;
        }
    }
}
