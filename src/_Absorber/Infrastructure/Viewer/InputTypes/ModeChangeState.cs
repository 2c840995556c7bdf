namespace _Absorber.Infrastructure.Viewer.InputTypes
{
    /// <summary>
    /// Where the desktop map camera stands between its two view modes: settled in orthographic
    /// (top-down) or perspective view, or smoothing from one to the other.
    /// </summary>
    public enum ModeChangeState
    {
        Orthographic,
        SmoothingToPerspective,
        Perspective,
        SmoothingToOrthographic
    }
}
