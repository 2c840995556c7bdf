// Stand-in for Unity's UnityEngine.Localization.Metadata.IMetadata (Unity Localization): data attached to locales, tables and entries.
namespace UnityEngine.Localization.Metadata
{
    public interface IMetadata
    {
    }
}
