/// <summary>
/// How the focus plane controller sets the focus plane: off, at the raw focus point, at the smoothed point, or at a manual point.
/// </summary>
public enum PlanarDebugMode
{
    TurnedOff,
    TurnedOn,
    WithSmoothing,
    ManualSetup
}
