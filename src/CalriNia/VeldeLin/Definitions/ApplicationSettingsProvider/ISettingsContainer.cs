/*
 * Base settings container interface, exposing only the category name.
 */
namespace CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider
{
    public interface ISettingsContainer
    {
        string Category { get; }
    }
}
