/*
 * Flips a clipping side between Inside and Outside through a fixed read-only lookup, exposed as an
 * extension method.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace CalriNia.ARES.Systems.ObjectInteraction.CrossSection
{
    public static class SideMapper
    {
        public static readonly ReadOnlyDictionary<ClippingSide, ClippingSide> SideMapping =
            new ReadOnlyDictionary<ClippingSide, ClippingSide>(
                new Dictionary<ClippingSide, ClippingSide>()
                {
                    { ClippingSide.Inside, ClippingSide.Outside },
                    { ClippingSide.Outside, ClippingSide.Inside }
                });

        /// <summary>
        /// A side with no entry in the lookup makes the indexer throw KeyNotFoundException.
        /// </summary>
        public static ClippingSide ToggleSide(this ClippingSide side) => SideMapping[side];
    }
}
