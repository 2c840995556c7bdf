/*
 * Builds the "Favorites" tree node, with one `FavoriteLayerItemBinding` child for each place in
 * the `FavoritePlacesManager`. `_childLookup` maps each `NamedLocation` to its child. The add,
 * remove and update helpers keep that map and the tree's children in step. Initialization fills
 * the children in name order without rebuilding after each one, then subscribes to the manager's
 * list changes. When the manager has not been built, the node shows only its title.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Controllers._Abstract;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.UIElements;
using _Absorber.Infrastructure.Managers.Network.FavoritePlaces;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.FavoritesBindings;

[AbsLog]
public partial class FavoritesLayerBinding : PooledTreeLayerBindingBase<StyledLabelPlain>
{
    private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<FavoritesLayerBinding>());
    private static ILogger Logger => _loggerLazy.Value;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void OnRuntimeInitializeOnLoadMethod()
    {
        if (_loggerLazy.IsValueCreated)
        {
            _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FavoritesLayerBinding>());
        }
    }

    /// <summary>
    /// `UpdateFavorite` looks up by the new value, so it finds a child only when that value equals
    /// the key the child was added under, by `NamedLocation`'s equality.
    /// </summary>
    private readonly Dictionary<NamedLocation, FavoriteLayerItemBinding> _childLookup = new();
    
    public FavoritesLayerBinding(TreeView view) : base(view)
    {
    }

    protected override void InitializeInternal()
    {
        base.InitializeInternal();
        Visuals.LocalizedText = Locale_Titles.Favorites;
        
        if (!AbsorberNetworkSingleton<FavoritePlacesManager>.IsBuilt) return;

        // Sorts a snapshot of the manager's places by name string. For example, "Depot" and
        // "Alpha" are added as Alpha then Depot, each with `rebuild` false so the tree is not
        // rebuilt per item.
        foreach (var location in AbsorberNetworkSingleton<FavoritePlacesManager>.Instance.OrderBy(location => location.Name.ToString()).ToList())
        {
            AddFavorite(location, false);
        }
        
        AbsorberNetworkSingleton<FavoritePlacesManager>.Instance.OnListChanged += OnFavoritesUpdated;
    }
    
    protected override void Bind()
    {
    }

    protected override void Unbind()
    {
    }

    private void AddFavorite(NamedLocation location, bool rebuild = true, int index = -1)
    {
        var favoritesBinding = new FavoriteLayerItemBinding(View, TreeTraversalTarget, location);
        // Assigning by index replaces an earlier entry for an equal location instead of throwing,
        // as `Dictionary.Add` would.
        _childLookup[location] = favoritesBinding;
        
        // The default index of -1 is passed straight to `AddChild`, together with the caller's
        // choice of whether to rebuild the tree.
        AddChild(favoritesBinding, index, rebuild);
    }

    private void RemoveFavorite(NamedLocation location, bool rebuild = true)
    {
        // An unknown location makes `Remove` return false, and nothing is removed from the tree.
        if (!_childLookup.Remove(location, out var favoritesBinding)) return;
        RemoveChild(favoritesBinding, rebuild);
    }

    private void UpdateFavorite(NamedLocation newLocation)
    {
        if (!_childLookup.TryGetValue(newLocation, out var favoritesBinding)) return;
        favoritesBinding.UpdateLocationValue(newLocation);
    }

    public override void Dispose()
    {
        base.Dispose();
        // Each child binding is disposed, and the map is cleared, after the base disposal.
        foreach (var favorite in _childLookup)
        {
            favorite.Value.Dispose();
        }
        _childLookup.Clear();
        
        // Without a built manager there is no subscription to undo.
        if (!AbsorberNetworkSingleton<FavoritePlacesManager>.IsBuilt) return;
        
        AbsorberNetworkSingleton<FavoritePlacesManager>.Instance.OnListChanged -= OnFavoritesUpdated;
    }
}
