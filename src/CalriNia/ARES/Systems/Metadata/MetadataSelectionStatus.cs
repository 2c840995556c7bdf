/*
 * Metadata states for the current selection; NoSelection is value 0 and so the default.
 */
namespace CalriNia.ARES.Systems.Metadata
{
    //Definitions: ---------------------------------
    public enum MetadataSelectionStatus
    {
        NoSelection,
        NoMetadata,
        PendingMetadata,
        Metadata,
        MetadataDisabled
    }
}
