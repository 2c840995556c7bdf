/*
 * Applies each change of the replicated feature list and the replicated visibility map to the
 * local _featureCollection and to DynamicFeatureObjectManager, which holds the visuals. Features
 * are matched by FeatureId, not by list index, and every list event that gets past the token check
 * is passed on through OnFeatureCollectionAction.
 */
using System.Threading;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures;
using Cysharp.Threading.Tasks;
using Unity.Netcode;

namespace _Absorber.Infrastructure.Network.FeatureCollections
{
    public partial class NetworkFeatureCollection
    {
        // Applies a change of the replicated feature list to the local collection and its visuals.
        private UniTask OnBackingListChanged(NetworkListEvent<NativeFeature> changeEvent, CancellationToken token)
        {
            // A cancelled token skips the change entirely, including the OnFeatureCollectionAction
            // notification.
            if (token.IsCancellationRequested) return UniTask.CompletedTask;
            var manager = DynamicFeatureObjectManager.Instance;

            switch (changeEvent.Type)
            {
                case NetworkListEvent<NativeFeature>.EventType.Add:
                case NetworkListEvent<NativeFeature>.EventType.Insert:
                case NetworkListEvent<NativeFeature>.EventType.Value:
                    // Add, Insert and Value all upsert by FeatureId, so a repeated id updates the
                    // existing feature rather than adding a duplicate.
                    var existing = _featureCollection.GetFeatureById(changeEvent.Value.FeatureId);
                    if (existing == null)
                    {
                        var added = new DynamicFeature(changeEvent.Value);
                        _featureCollection.Add(added);
                        manager.AddNewFeature(this, added);
                        // A new feature gets a visual but does not raise OnFeatureUpdated; only
                        // changes to a known feature do.
                        break;
                    }

                    existing.UpdateFeature(changeEvent.Value);
                    manager.UpdateFeature(this, existing);
                    OnFeatureUpdated?.Invoke(existing);
                    break;
                case NetworkListEvent<NativeFeature>.EventType.Remove:
                case NetworkListEvent<NativeFeature>.EventType.RemoveAt:
                    var removed = _featureCollection.GetFeatureById(changeEvent.Value.FeatureId);
                    // An id that is not in the collection is ignored; otherwise the visual is
                    // removed while the feature is still in the collection.
                    if (removed == null) break;
                    manager.RemoveFeature(this, removed);
                    _featureCollection.Remove(removed.Id);
                    break;
                // Full has no case here, so it changes nothing locally but is still passed on
                // below.
                case NetworkListEvent<NativeFeature>.EventType.Clear:
                    manager.ClearFeatureCollection(this);
                    _featureCollection.Clear();
                    break;
            }

            OnFeatureCollectionAction?.Invoke(changeEvent);
            return UniTask.CompletedTask;
        }

        // Shows or hides the visual of a feature whose replicated visibility changed.
        private UniTask OnFeatureVisibilityChanged(NetworkDictionaryEvent<DynamicFeatureId, bool> changeEvent, CancellationToken token)
        {
            if (token.IsCancellationRequested) return UniTask.CompletedTask;
            // Only Add and Value carry a visibility to apply; a removed entry leaves the visual as
            // it is.
            if (changeEvent.Type is not (NetworkDictionaryEvent<DynamicFeatureId, bool>.EventType.Add
                or NetworkDictionaryEvent<DynamicFeatureId, bool>.EventType.Value))
                return UniTask.CompletedTask;

            // A feature that is not yet in the collection is ignored, and its visibility is not
            // retried here.
            var feature = _featureCollection.GetFeatureById(changeEvent.Key);
            if (feature != null)
                DynamicFeatureObjectManager.Instance.ChangeFeatureVisibility(this, feature, changeEvent.Value);
            return UniTask.CompletedTask;
        }
    }
}
