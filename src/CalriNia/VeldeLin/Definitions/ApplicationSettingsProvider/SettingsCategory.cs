/*
 * Settings categories, numbered from 0 in declaration order, so Import is 0, HandMenu is 12 and
 * Other is 17.
 */
namespace CalriNia.VeldeLin.Definitions.ApplicationSettingsProvider
{
    public enum SettingsCategory
    {
        Import,
        MultiUser,
        UI,
        SceneManagement,
        Language,
        Licensing,
        General,
        HandAttachment,
        SelectionMode,
        ManipulationMode,
        ToolCustomization,
        VirtualReality,
        HandMenu,
        AppLifecycle,
        Display,
        EditorSettings,
        MxInk,
        Other,
        /// <summary>
        /// These aliases share values (HandMenuSettings is 12, ImportSettings is 0), so ToString on
        /// either value may return either name.
        /// </summary>
        HandMenuSettings = HandMenu,
        ImportSettings = Import,
    }
}
