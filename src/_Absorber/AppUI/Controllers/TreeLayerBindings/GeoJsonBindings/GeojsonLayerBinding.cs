/*
 * Builds the "My Places" tree node, with one `GeojsonCollectionLayerBinding` child for each
 * `NetworkFeatureCollection` held by the `DynamicFeatureObjectManager`. Initialization subscribes
 * to the manager's add and remove events, then adds the existing collections without rebuilding
 * the tree after each one. Later events add or remove a single child and rebuild. Children are
 * tracked by layer id so that a removal can find the right binding.
 */
using System.Collections.Generic;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Controllers._Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures;
using _Absorber.Infrastructure.Network.FeatureCollections;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.GeoJsonBindings;

public class GeojsonLayerBinding : PooledTreeLayerBindingBase<StyledLabelPlain>
{
    private DynamicFeatureObjectManager? _manager;
    /// <summary>
    /// Keyed by `LayerId`; a second collection with the same id replaces the earlier entry in this
    /// map.
    /// </summary>
    private readonly Dictionary<ulong, TreeLayerBindingBase> _childLookup = new();
    
    public GeojsonLayerBinding(TreeView view) : base(view)
    {
    }

    protected override void InitializeInternal()
    {
        base.InitializeInternal();
        Visuals.LocalizedText = Locale_Titles.MyPlaces;
        
        // Without a built manager the node shows only its title and has no children or
        // subscriptions.
        if (!MonoBehaviourSingleton<DynamicFeatureObjectManager>.IsBuilt) return;
        
        _manager = MonoBehaviourSingleton<DynamicFeatureObjectManager>.Instance;
        _manager.OnCollectionAdded += OnCollectionAdded;
        _manager.OnCollectionRemoved += OnCollectionRemoved;
        
        foreach (var collection in _manager.AllFeatureCollections)
        {
            AddCollection(collection, false);
        }
    }
    
    private void OnCollectionRemoved(NetworkFeatureCollection collection)
    {
        RemoveCollection(collection);
    }
    
    private void OnCollectionAdded(NetworkFeatureCollection collection)
    {
        AddCollection(collection);
    }

    private void AddCollection(NetworkFeatureCollection collection, bool rebuild = true)
    {
        var layerBinding = new GeojsonCollectionLayerBinding(View, TreeTraversalTarget, collection);
        _childLookup[collection.LayerId] = layerBinding;
        AddChild(layerBinding, rebuildTree: rebuild);
    }

    private void RemoveCollection(NetworkFeatureCollection collection, bool rebuild = true)
    {
        // A collection whose layer id is not in the map is ignored.
        if (!_childLookup.Remove(collection.LayerId, out var binding)) return;
        RemoveChild(binding, rebuild);
    }
}
