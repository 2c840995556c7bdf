/*
 * Declares a measuring tape whose ends are set by 64-bit ids, or for the end by a Location. A
 * getter reports both ids and an asset-tape flag.
 */
using System;
using UnityEngine;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Maps.Locations;

namespace _Absorber.Core.AbsorberApp
{
    public interface IMeasuringTape
    {
        public void SetTapeGuids(Int64 tapeStart, Int64 tapeEnd);
        public bool GetTapeGuids(out Int64 tapeStart, out Int64 tapeEnd, out bool isAssetTape);
        public void SetAssetTapeGuid(Int64 assetGuid);
        public void SetTapeEndLocation(Location location);
        public void DestroyTape();
    }
}
