/*
 * Mirrors a network feature collection as a tree folder whose children are one binding per
 * feature. On initialization it attaches a folder controller to the visuals and subscribes to the
 * collection's list events. It then queues a synthetic Add event for every non-null feature
 * already present, and starts a frame loop that drains the queue. The loop hands at most
 * ActionsPerTick events per frame to ProcessQueueItem, so the initial load and live updates share
 * one queue and are handled in arrival order. _childLookup maps feature ids to child bindings so
 * they can be found for removal, and Dispose cancels the loop and detaches the event handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Controllers._Abstract;
using _Absorber.Core.Extensions;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Network.FeatureCollections;
using _Absorber.Infrastructure.UI.ContextMenu;
using _Absorber.Infrastructure.Utility;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.GeoJsonBindings
{
    public partial class GeojsonCollectionLayerBinding : PooledTreeLayerBindingBase<CheckBoxIconListViewElement>
    {
        #region Features

        private readonly NetworkFeatureCollection _collection;
        private readonly Dictionary<DynamicFeatureId, TreeLayerBindingBase> _childLookup = new();

        #endregion

        #region Async Queue

        private GeojsonCollectionLayerController _currentController;
        private readonly CancellationTokenSource _disposeSource = new CancellationTokenSource();
        /// <summary>
        /// Caps the work done per frame: with 600 queued events the loop handles 250, then 250,
        /// then 100 over three frames.
        /// </summary>
        private const int ActionsPerTick = 250;
        private readonly Queue<NetworkListEvent<NativeFeature>> _actionQueue = new();

        #endregion

        public GeojsonCollectionLayerBinding(TreeView view, TreeTraversalTarget parentTarget,
            NetworkFeatureCollection collection)
            : base(view, parentTarget)
        {
            _collection = collection;
        }

        protected override void InitializeInternal()
        {
            base.InitializeInternal();

            // Pull in the default contextOptions
            DefaultContextOptions.Instance.TryGetContextOptionGroup(DefaultContextOptionType.LayerFolder,
                out var layerFolderContextOptions);
            // Bind our visualControls
            _currentController = new GeojsonCollectionLayerController(Visuals, _collection, layerFolderContextOptions);
            Visuals.UseCheckbox = true;

            // Bind our feature events
            _collection.OnFeatureCollectionAction += OnFeatureAction;

            // Queue our initial actions
            for (var i = 0; i < _collection.FeatureCollection.Count; i++)
            {
                // i is the position in the collection, so a skipped null entry leaves a gap and
                // later Add events keep their original indices.
                var feature = _collection.FeatureCollection.ElementAt(i);
                if (feature is null) continue;

                _actionQueue.Enqueue(new NetworkListEvent<NativeFeature>()
                {
                    Index = i,
                    Type = NetworkListEvent<NativeFeature>.EventType.Add,
                    Value = feature.Feature
                });
            }

            // Fire-and-forget; the loop only ends when _disposeSource is cancelled in Dispose.
            ProcessActionQueue(_disposeSource.Token).Forget();
        }

        private void OnFeatureAction(NetworkListEvent<NativeFeature> evt)
        {
            _actionQueue.Enqueue(evt);
        }

        private async UniTaskVoid ProcessActionQueue(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                // Wait while there is nothing in the queue
                if (_actionQueue.Count == 0)
                {
                    // Polled on each Update until an event arrives, so an empty queue costs one
                    // predicate check per frame.
                    await UniTask.WaitUntil(() => _actionQueue.Count > 0, PlayerLoopTiming.Update, token);

                    if (token.IsCancellationRequested) return;
                }

                // Process each queue action until we either run out, or hit the limit
                for (var i = 0; i < ActionsPerTick && _actionQueue.Count > 0; i++)
                {
                    ProcessQueueItem(_actionQueue.Dequeue());
                }

                // Yielding after every batch, even a partial one, keeps a large burst of events
                // from being handled in a single frame.
                await UniTask.NextFrame(token);
                if (token.IsCancellationRequested) return;
            }
        }

        private void AddFeature(DynamicFeatureId id, int index, bool rebuildTree = true)
        {
            // Add in the child
            var child = new GeojsonFeatureLayerBinding(View, TreeTraversalTarget, _collection, id);
            // Indexer assignment, so a repeated id replaces the lookup entry rather than throwing.
            _childLookup[id] = child;
            AddChild(child, index, rebuildTree);
        }

        private void RemoveFeature(DynamicFeatureId id, bool rebuildTree = true)
        {
            // An id that was never added, or was already removed, is ignored.
            if (!_childLookup.Remove(id, out var child))
            {
                return;
            }

            RemoveChild(child, rebuildTree);
        }

        private void ClearFeatures()
        {
            foreach (var (id, child) in _childLookup)
            {
                RemoveChild(child, rebuildTree: true);
            }

            // Cleared after the loop because removing entries while enumerating the dictionary
            // would throw.
            _childLookup.Clear();
        }

        public override void Dispose()
        {
            base.Dispose();

            // Cancelling stops ProcessActionQueue at its next await or check; events still queued
            // at that point are not processed.
            _disposeSource.Cancel();
            _disposeSource.Dispose();

            _childLookup.Clear();
            _collection.OnFeatureCollectionAction -= OnFeatureAction;

            _currentController?.Dispose();
            _currentController = null;
        }
    }
}
