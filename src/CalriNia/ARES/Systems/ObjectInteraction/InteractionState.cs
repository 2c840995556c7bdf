/*
 * Interaction states, from Uninitialized (0, the default) to Selected (4).
 */
namespace CalriNia.ARES.Systems.ObjectInteraction
{
    public enum InteractionState
    {
        Uninitialized,
        Initialized,
        ManipulationTabSelected,
        SelectionTabSelected,
        Selected
    }
}
