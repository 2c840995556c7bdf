using System.Collections.ObjectModel;
using CalriNia.ARES.Systems.IsarIntegration;

namespace CalriNia.ARES.Systems.TorviraIntegration
{
    /// <summary>
    /// Network helpers of the Torvira overlay. The overlay lists the same local addresses as the
    /// Isar overlay.
    /// </summary>
    public static class TorviraOverlayHelper
    {
        public static ReadOnlyCollection<IPAddressIdentificationContainer> GetIPContainers()
        {
            return IsarOverlayHelper.GetIPContainers();
        }
    }
}
