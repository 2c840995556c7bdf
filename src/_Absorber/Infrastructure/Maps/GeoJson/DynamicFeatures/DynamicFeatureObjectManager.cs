/*
 * Keeps the scene visuals of network feature collections in step with their features. Add, update,
 * show and hide requests are queued per collection LayerId and drained a few at a time in Update.
 * A collection must be registered first, which creates its visual map, its id entry and its empty
 * queue together; the queueing methods index the queue by LayerId and throw for an unregistered
 * layer. Removal skips the queue: it drops the feature's pending actions and returns its
 * visualizer at once. Visualizers come from and go back to a pooled factory, and feature events
 * fire when a change is applied rather than when it is requested.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Managers.Session;
using _Absorber.Infrastructure.Network.FeatureCollections;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using UnityEngine;
using UnityEngine.Serialization;
using ZLinq;

namespace _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures
{
    using _Absorber.Core.Maps.Features.Network;

    [AbsLog]
    public class DynamicFeatureObjectManager : AbsorberManager<DynamicFeatureObjectManager>, ISessionComponent
    {
        public System.Action<NetworkFeatureCollection> OnCollectionAdded;
        public System.Action<NetworkFeatureCollection> OnCollectionUpdated;
        public System.Action<NetworkFeatureCollection> OnCollectionRemoved;
        public System.Action<NetworkFeatureCollection, DynamicFeature, bool> OnFeatureVisibilityChanged;

        public System.Action<NetworkFeatureCollection, DynamicFeature> OnFeatureAdded;
        public System.Action<NetworkFeatureCollection, DynamicFeature> OnFeatureUpdated;
        public System.Action<NetworkFeatureCollection, DynamicFeature> OnFeatureRemoved;

        private const int ActionsPerFrame = 5;

        /// <summary>
        /// Per collection, the features that currently have a visualizer; a feature counts as
        /// visible exactly when it has an entry here, which is what ChangeFeatureVisibilityInternal
        /// tests.
        /// </summary>
        private readonly Dictionary<NetworkFeatureCollection, Dictionary<DynamicFeature, DynamicFeatureVisualizer>>
            _activeFeatures = new();

        /// <summary>
        /// Pending actions per collection LayerId; not readonly because
        /// PruneAndRemoveFeatureInternal swaps in a filtered queue.
        /// </summary>
        private Dictionary<ulong, Queue<FeatureAction>> _actionQueueLookup = new();
        private readonly Dictionary<ulong, NetworkFeatureCollection> _idLookup = new();
        /// <summary>
        /// Owner of every added feature, kept while the feature is hidden so RemoveFeatureInternal
        /// and right-click lookups can still find it.
        /// </summary>
        private readonly Dictionary<DynamicFeature, NetworkFeatureCollection> _featuresToOwners = new();

        /// <summary>
        /// Actions taken in the current frame; ProcessActionQueue increments it and Update resets
        /// it.
        /// </summary>
        private int _actionsThisFrame = 0;

        private DynamicFeatureVisualizationFactory _factory;

        public override void Awake()
        {
            base.Awake();

            _factory = new DynamicFeatureVisualizationFactory();
            _factory.InitPools();
        }

        /// <summary>
        /// Builds a new list on each access, so callers get a snapshot that later registrations do
        /// not change.
        /// </summary>
        public IReadOnlyList<NetworkFeatureCollection> AllFeatureCollections => _idLookup.Values.ToList();

        public void Init()
        {
        }

        public void CleanUp()
        {
        }

        /// <summary>
        /// Drains queues round-robin, one action per non-empty queue per pass, until five actions
        /// are done or all queues are empty; e.g. queues holding 4 and 1 actions give A1, B1 on the
        /// first pass, then A2, A3 and A4 on later passes, and the fifth action ends the frame.
        /// </summary>
        public void Update()
        {
            _actionsThisFrame = 0;
            while (_actionsThisFrame < ActionsPerFrame)
            {
                // Stops once every queue is empty; since ProcessActionQueue does not count empty
                // queues, the while loop would otherwise never end when fewer than five actions
                // are pending.
                if (!_actionQueueLookup.AsValueEnumerable().Select(x => x.Value).Any(x => x.Count > 0))
                    return;

                foreach (var (key, value) in _actionQueueLookup)
                {
                    // _idLookup and _actionQueueLookup are filled and emptied together, so every
                    // queue key has a collection.
                    ProcessActionQueue(_idLookup[key], value);
                    if (_actionsThisFrame >= ActionsPerFrame)
                        break;
                }
            }
        }

        public void RegisterFeatureCollection(NetworkFeatureCollection owner)
        {
            // A second registration is ignored, which keeps the existing visuals and queued
            // actions.
            if (_activeFeatures.ContainsKey(owner))
                return;

            _activeFeatures.Add(owner, new Dictionary<DynamicFeature, DynamicFeatureVisualizer>());
            _idLookup[owner.LayerId] = owner;
            _actionQueueLookup[owner.LayerId] = new Queue<FeatureAction>();
            OnCollectionAdded?.Invoke(owner);
        }

        // Remove all feature visuals
        public void ClearFeatureCollection(NetworkFeatureCollection owner)
        {
            // Returns visualizers for the features the collection currently lists; the owner must
            // be registered, since the indexers below throw otherwise.
            foreach (var feature in owner.FeatureCollection)
            {
                RemoveFeatureInternal(owner, feature);
            }

            _activeFeatures[owner].Clear();
            // Dropping pending actions stops a queued Add or Show from rebuilding a visual after
            // the clear; the collection itself stays registered.
            _actionQueueLookup[owner.LayerId].Clear();
        }

        public void RemoveFeatureCollection(NetworkFeatureCollection owner)
        {
            // Clearing first returns every visualizer to the pool before the collection's entries
            // disappear.
            ClearFeatureCollection(owner);
            _activeFeatures.Remove(owner);
            _idLookup.Remove(owner.LayerId);
            _actionQueueLookup.Remove(owner.LayerId);
            OnCollectionRemoved?.Invoke(owner);
        }

        public void UpdateFeatureCollection(NetworkFeatureCollection collection)
        {
            OnCollectionUpdated?.Invoke(collection);
        }

        /// <summary>
        /// Hands out a pooled visualizer that this manager does not track; the caller owns it and
        /// must give it back through ReturnManualVisual.
        /// </summary>
        public DynamicFeatureVisualizer AddManualVisual(DynamicFeature feature)
        {
            return _factory.GetVisualizer(feature);
        }

        public void ReturnManualVisual(DynamicFeatureVisualizer visual)
        {
            _factory.ReturnVisualizer(visual);
        }

        public void AddNewFeature(NetworkFeatureCollection owner, DynamicFeature feature)
        {
            // Only queued; the visual and OnFeatureAdded appear when Update reaches this action.
            _actionQueueLookup[owner.LayerId].Enqueue(new FeatureAction(feature, FeatureActionType.Add));
        }

        // Prunes any queued actions for this feature and just removes it
        public void RemoveFeature(NetworkFeatureCollection owner, DynamicFeature feature)
        {
            // Runs immediately, so an Add or Show still waiting in the queue is dropped instead of
            // recreating the visual afterwards.
            PruneAndRemoveFeatureInternal(owner, feature);
        }

        public void UpdateFeature(NetworkFeatureCollection owner, DynamicFeature feature)
        {
            // If the feature is hidden when this is processed, only OnFeatureUpdated fires.
            _actionQueueLookup[owner.LayerId].Enqueue(new FeatureAction(feature, FeatureActionType.Update));
        }

        public void ChangeFeatureVisibility(NetworkFeatureCollection owner, DynamicFeature feature, bool isVisible)
        {
            FeatureActionType action = isVisible ? FeatureActionType.Show : FeatureActionType.Hide;
            _actionQueueLookup[owner.LayerId].Enqueue(new FeatureAction(feature, action));
        }

        /// <summary>
        /// Succeeds for added features whether shown or hidden, and fails once they are removed.
        /// </summary>
        public bool TryGetNetworkFeatureCollectionFromFeature(DynamicFeature feature,
            out NetworkFeatureCollection collection) =>
            _featuresToOwners.TryGetValue(feature, out collection);

        private void ProcessActionQueue(NetworkFeatureCollection owner, Queue<FeatureAction> queue)
        {
            if (queue.Count == 0)
                return;

            // Counted before dispatch, so an action that turns out to be a no-op still uses one of
            // the frame's five slots.
            _actionsThisFrame++;
            var (feature, action) = queue.Dequeue();

            switch (action)
            {
                case FeatureActionType.Add:
                    AddFeatureInternal(owner, feature);
                    break;
                case FeatureActionType.Update:
                    UpdateFeatureInternal(owner, feature);
                    break;
                case FeatureActionType.Hide:
                    HideFeatureInternal(owner, feature);
                    break;
                case FeatureActionType.Show:
                    ShowFeatureInternal(owner, feature);
                    break;
                default:
                    // Reachable only for a value outside the four enum members.
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void AddFeatureInternal(NetworkFeatureCollection owner, DynamicFeature feature)
        {
            OnFeatureAdded?.Invoke(owner, feature);
            var visual = _factory.GetVisualizer(feature);
            // Dictionary.Add throws if the feature already has a visual in this collection, as
            // after a duplicate Add or a Show that already built one.
            _activeFeatures[owner].Add(feature, visual);
            _featuresToOwners[feature] = owner;
        }

        private void PruneAndRemoveFeatureInternal(NetworkFeatureCollection owner, DynamicFeature feature)
        {
            if (!_actionQueueLookup.TryGetValue(owner.LayerId, out var queue))
                return;

            // Rebuilds the queue without any action for this feature and keeps the rest in order;
            // e.g. [Add A, Update B, Show A] becomes [Update B].
            var newQueue = new Queue<FeatureAction>();
            foreach (var (dynamicFeature, action) in queue)
            {
                if (dynamicFeature != feature)
                    newQueue.Enqueue(new FeatureAction(dynamicFeature, action));
            }

            _actionQueueLookup[owner.LayerId] = newQueue;

            queue.Clear();
            RemoveFeatureInternal(owner, feature);
        }

        private void RemoveFeatureInternal(NetworkFeatureCollection owner, DynamicFeature feature)
        {
            if (!_activeFeatures.TryGetValue(owner, out var features))
                return;

            // A hidden feature has no visual but still has an owner entry, so it is reported
            // removed and forgotten here without touching the pool.
            if (!features.TryGetValue(feature, out var visual))
            {
                if (_featuresToOwners.TryGetValue(feature, out var featureOwner) && featureOwner == owner)
                {
                    OnFeatureRemoved?.Invoke(owner, feature);
                    _featuresToOwners.Remove(feature);
                }
                return;
            }

            OnFeatureRemoved?.Invoke(owner, feature);
            _factory.ReturnVisualizer(visual);
            features.Remove(feature);
            _featuresToOwners.Remove(feature);
        }

        private void UpdateFeatureInternal(NetworkFeatureCollection owner, DynamicFeature feature)
        {
            // Fires even when the feature is hidden or unknown; only the visual refresh needs a
            // visualizer.
            OnFeatureUpdated?.Invoke(owner, feature);
            if (!_activeFeatures.TryGetValue(owner, out var features))
                return;

            if (!features.TryGetValue(feature, out var visual))
                return;

            if (visual == null)
                return;

            visual.UpdateFeature();
        }

        // This automatically pops it in and out of existence
        private void HideFeatureInternal(NetworkFeatureCollection owner, DynamicFeature feature)
        {
            ChangeFeatureVisibilityInternal(owner, feature, false);
        }

        private void ShowFeatureInternal(NetworkFeatureCollection owner, DynamicFeature feature)
        {
            ChangeFeatureVisibilityInternal(owner, feature, true);
        }

        private void ChangeFeatureVisibilityInternal(NetworkFeatureCollection owner, DynamicFeature feature,
            bool isVisible)
        {
            if (!_activeFeatures.TryGetValue(owner, out var features))
                return;

            // Visibility is only the presence of a visualizer, so a Show for a feature that was
            // never added still builds one for it.
            bool isVisibleRightNow = features.ContainsKey(feature);
            if (isVisible == isVisibleRightNow)
                return; // No need to change visibility already the way we want it.

            if (isVisible)
            {
                // Show feature
                var visual = _factory.GetVisualizer(feature);
                features.Add(feature, visual);
            }
            else
            {
                // Hide feature
                var visual = features[feature];
                // Hiding returns the visualizer to the pool but keeps _featuresToOwners, so a
                // later Show or Remove still works.
                _factory.ReturnVisualizer(visual);
                features.Remove(feature);
            }

            OnFeatureVisibilityChanged?.Invoke(owner, feature, isVisible);
        }

        private static Lazy<ILogger> _loggerLazy = new(ZLog.GetLogger<DynamicFeatureObjectManager>);

        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            // Rebuilds the logger at startup if one already exists, because static fields keep
            // their values between play sessions when domain reload is off.
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(ZLog.GetLogger<DynamicFeatureObjectManager>);
            }
        }

        /// <summary>
        /// Pairs a feature with the requested operation; ProcessActionQueue and
        /// PruneAndRemoveFeatureInternal deconstruct it by position.
        /// </summary>
        private readonly record struct FeatureAction(DynamicFeature feature, FeatureActionType action);

        private enum FeatureActionType
        {
            Add,
            Update,
            Hide,
            Show
        }
    }
}
