/*
 * Anchor choices: head, controller ray, finger, or None as the last value.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    public enum Anchor
    {
        Head,
        ControllerRay,
        Finger,
        None
    }
}
