using Unity.Netcode;
using DAF = _Absorber.Core.Maps.ActiveFeatures;

namespace _Absorber.Infrastructure.Managers.Network.Maps.Layers
{
    public partial class ActiveVectorNetworkManager
    {
        /// <summary>
        /// A new or moved feature location is applied to the feature's visual on every client;
        /// removals follow the feature list.
        /// </summary>
        private void OnLocationListChanged(NetworkDictionaryEvent<DAF.ActiveFeatureId, DAF.ActiveFeatureGeometry> changeEvent)
        {
            if (!IsClient) return;

            switch (changeEvent.Type)
            {
                case NetworkDictionaryEvent<DAF.ActiveFeatureId, DAF.ActiveFeatureGeometry>.EventType.Add:
                case NetworkDictionaryEvent<DAF.ActiveFeatureId, DAF.ActiveFeatureGeometry>.EventType.Value:
                    visualizer.UpdateFeatureGeometry(changeEvent.Key, changeEvent.Value);
                    break;
            }
        }

        /// <summary>
        /// Each client builds a visual for an added feature (placed at its synced location when
        /// that is already known) and removes it with the feature.
        /// </summary>
        private void OnFeatureListChanged(NetworkListEvent<DAF.ActiveFeature> changeEvent)
        {
            if (!IsClient) return;

            switch (changeEvent.Type)
            {
                case NetworkListEvent<DAF.ActiveFeature>.EventType.Add:
                case NetworkListEvent<DAF.ActiveFeature>.EventType.Insert:
                    visualizer.AddFeature(changeEvent.Value);
                    if (_featureLocations.Contains(changeEvent.Value.Id))
                        visualizer.UpdateFeatureGeometry(changeEvent.Value.Id, _featureLocations[changeEvent.Value.Id]);
                    break;
                case NetworkListEvent<DAF.ActiveFeature>.EventType.Remove:
                case NetworkListEvent<DAF.ActiveFeature>.EventType.RemoveAt:
                    visualizer.RemoveFeature(changeEvent.Value);
                    break;
                case NetworkListEvent<DAF.ActiveFeature>.EventType.Value:
                    visualizer.RemoveFeature(changeEvent.PreviousValue);
                    visualizer.AddFeature(changeEvent.Value);
                    break;
                case NetworkListEvent<DAF.ActiveFeature>.EventType.Clear:
                    visualizer.ClearAllFeatures();
                    break;
            }
        }
    }
}
