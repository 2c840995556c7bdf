/*
 * Exposes the MRTK GridObjectCollection on the same object through IGridCollection, so callers can
 * re-lay the grid and read or set its column count. The collection is fetched on first use and
 * cached.
 */
using _Absorber.App.Visual.Abstractions;
using Microsoft.Extensions.Logging;
using Microsoft.MixedReality.Toolkit.Utilities;
using MRTKTools = Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace _Absorber.MRTK2App.Utility.AbstractionLinks
{
    [RequireComponent(typeof(GridObjectCollection))]
    public class MRTKGridCollectionLink : MonoBehaviour, IGridCollection
    {
        private GridObjectCollection _targetGridObjectCollection;
        private GridObjectCollection TargetGridObjectCollection => 
            _targetGridObjectCollection ?? (_targetGridObjectCollection = GetComponent<GridObjectCollection>());

        public void UpdateCollection()
        {
            TargetGridObjectCollection.UpdateCollection();
        }

        public int Column {
            // Reads as 0 when no collection could be fetched.
            get => TargetGridObjectCollection?.Columns ?? 0;
            set 
            {
                if(TargetGridObjectCollection == null)
                {
                    return;
                }
                // Negative counts are clamped, so setting -3 stores 0 columns.
                if(value < 0)
                {
                    value = 0;
                }
                TargetGridObjectCollection.Columns = value;
            } 
        }
    }
}
