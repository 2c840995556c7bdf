using System;
using _Absorber.Core.Managers.Absorber;

namespace _Absorber.Infrastructure.Managers.Network.Maps.Layers
{
    /// <summary>
    /// Keeps whether the world-coverage imagery is on and tells listeners when that changes; the
    /// map settings menu locks its raster choice while it is on.
    /// </summary>
    public class AttributionManager : AbsorberManager<AttributionManager>
    {
        public event Action<bool> StateChanged;

        public bool IsWorldCoverageEnabled { get; private set; }

        /// <summary>
        /// Raises <see cref="StateChanged"/> only when the state actually changes.
        /// </summary>
        public void SetWorldCoverageEnabled(bool isEnabled)
        {
            if (IsWorldCoverageEnabled == isEnabled) return;

            IsWorldCoverageEnabled = isEnabled;
            StateChanged?.Invoke(isEnabled);
        }
    }
}
