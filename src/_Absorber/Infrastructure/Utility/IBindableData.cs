namespace _Absorber.Infrastructure.Utility
{
    /// <summary>
    /// Data that a telemetry view can bind to and show as one line of text.
    /// </summary>
    public interface IBindableData
    {
        string Print();
    }
}
