using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Utilities.Enums;
using System;

namespace CalriNia.ARES.Systems.ContentCreation
{
    /// <summary>
    /// Contains references to the panel mediators of the Content Creation UI
    /// </summary>
    [Serializable]
    public class ContentCreationPanelModeContainer : BasePanelModeContainer<ContentCreationMode>
    {
    }
}
