/*
 * The two interaction modes: Selection is 0 and the default, and Manipulation is 1.
 */
namespace CalriNia.VeldeLin.Definitions.ObjectInteractionService
{
    public enum ObjectInteractionMode
    {
        Selection,
        Manipulation
    }
}
