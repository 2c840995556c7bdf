using _Absorber.Core.Maps.Features.Network;
using Unity.Netcode;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.GeoJsonBindings
{
    public partial class GeojsonCollectionLayerBinding
    {
        /// <summary>
        /// Applies one queued change of the collection to the folder: an added feature gets a row at
        /// its index, a removed feature loses its row, and a cleared collection empties the folder.
        /// </summary>
        private void ProcessQueueItem(NetworkListEvent<NativeFeature> action)
        {
            switch (action.Type)
            {
                case NetworkListEvent<NativeFeature>.EventType.Add:
                case NetworkListEvent<NativeFeature>.EventType.Insert:
                    AddFeature(action.Value.FeatureId, action.Index);
                    break;
                case NetworkListEvent<NativeFeature>.EventType.Remove:
                case NetworkListEvent<NativeFeature>.EventType.RemoveAt:
                    RemoveFeature(action.Value.FeatureId);
                    break;
                case NetworkListEvent<NativeFeature>.EventType.Clear:
                    ClearFeatures();
                    break;
            }
        }
    }
}
