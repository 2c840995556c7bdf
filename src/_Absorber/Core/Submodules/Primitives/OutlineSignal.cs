using System;

namespace _Absorber.Core.Submodules.Primitives
{
    /// <summary>
    /// The channel that outline requests travel on: models send an OutlineRendering per transform,
    /// and the outline renderer listens to Process.
    /// </summary>
    public sealed class OutlineSignal
    {
        public static OutlineSignal Process { get; } = new();

        public event Action<OutlineRendering> Received;

        public void Send(OutlineRendering request) => Received?.Invoke(request);
    }
}
