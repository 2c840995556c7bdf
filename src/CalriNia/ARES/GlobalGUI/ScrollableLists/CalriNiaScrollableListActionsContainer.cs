namespace CalriNia.ARES.GlobalGUI.ScrollableLists
{
    /// <summary>
    /// Base of the callback containers that a scrollable list hands to each of its rows. Each list
    /// declares its own callbacks in a subclass.
    /// </summary>
    public class CalriNiaScrollableListActionsContainer
    {
    }
}
