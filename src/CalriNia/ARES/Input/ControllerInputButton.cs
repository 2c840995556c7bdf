namespace CalriNia.ARES.Input
{
    /// <summary>
    /// Buttons of the hand-held controllers, named from the input actions MRTK reports.
    /// </summary>
    public enum ControllerInputButton
    {
        Undefined,
        TriggerButton,
        PrimaryTrigger,
        GripButton,
        PrimaryBumper,
        SecondaryBumper,
        LeftButtonX,
        LeftButtonY,
        RightButtonA,
        RightButtonB,
        Joystick
    }
}
