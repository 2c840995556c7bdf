/*
 * Callback kinds for multiuser metadata; None is 0 and the default.
 */
namespace CalriNia.ARES.Systems.Metadata.Multiuser
{
    public enum MetadataCallbackType
    {
        None,
        Announcement
    }
}
