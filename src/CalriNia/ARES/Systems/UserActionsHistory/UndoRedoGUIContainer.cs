using CalriNia.VeldeLin.Core.GUI;

namespace CalriNia.ARES.Systems.UserActionsHistory
{
    /// <summary>
    /// Declares no members; all settings come from BaseCalnoDexGUIContainer.
    /// </summary>
    public class UndoRedoGUIContainer : BaseCalnoDexGUIContainer
    {
    }
}
