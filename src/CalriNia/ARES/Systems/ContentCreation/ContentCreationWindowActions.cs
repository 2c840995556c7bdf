using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Utilities.Enums;

namespace CalriNia.ARES.Systems.ContentCreation
{
    /// <summary>
    /// Actions for the Content Creation UI
    /// </summary>
    public class ContentCreationWindowActions : MultiPanelWindowActions<ContentCreationMode>
    {
    }
}
