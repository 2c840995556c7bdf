/*
 * Connects one favorite place to a row in the favorites tree. The binding keeps the
 * `NamedLocation` and looks up the favorite-place context option group when it is constructed. On
 * `InitializeInternal` it creates a `FavoriteLayerItemController` over its visual element. The
 * controller writes the place's name into the row label, pans the map on a double-click and opens
 * the context options on a right-click. `UpdateLocationValue` passes a new value to the controller
 * and redraws the row. `Dispose` releases the controller.
 */
using System;
using System.Collections.Generic;
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Controllers._Abstract;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.UI.ContextMenu;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;
using Ulink.Runtime;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.FavoritesBindings;

public class FavoriteLayerItemBinding : PooledTreeLayerBindingBase<IconListViewElement>
{
    private NamedLocation _location;
    private FavoriteLayerItemController? _controller;
    private readonly ContextOptionGroup? _contextOptions;

    public FavoriteLayerItemBinding(TreeView view, TreeTraversalTarget? parentTarget, NamedLocation location) : base(view, parentTarget.Value)
    {
        _location = location;
        // The boolean result of the lookup is not checked, so whatever the out parameter holds is
        // stored as the group.
        ScriptableObjectSingleton<_Absorber.Infrastructure.Utility.DefaultContextOptions>.Instance.TryGetContextOptionGroup(_Absorber.Infrastructure.Utility.DefaultContextOptionType.FavoritePlace, out var group);
        _contextOptions = group;
    }
    
    public void UpdateLocationValue(NamedLocation location)
    {
        // Before `InitializeInternal` there is no controller, so only the tree refresh happens.
        _controller?.SetLocation(location);
        RefreshLayerBindingInView();
    }

    protected override void InitializeInternal()
    {
        base.InitializeInternal();
        // The controller wraps `Visuals`, so it can only exist once the base initialization has
        // provided the element.
        _controller = new FavoriteLayerItemController(Visuals, _contextOptions);
        _controller.SetLocation(_location);
    }

    protected override void Bind()
    {
        _controller?.Bind();
    }

    protected override void Unbind()
    {
        _controller?.Unbind();
    }

    public override void Dispose()
    {
        _controller?.Dispose();
        // Nulling the controller makes later `Bind`, `Unbind` and `UpdateLocationValue` calls skip
        // the controller through their null-conditional calls.
        _controller = null;
    }
}

[AbsLog]
public class FavoriteLayerItemController : IUlinkController, IDisposable
{
    private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<FavoriteLayerItemController>());
    private static ILogger Logger => _loggerLazy.Value;

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
    private static void OnRuntimeInitializeOnLoadMethod()
    {
        // On Unity's `SubsystemRegistration` step, a logger created in an earlier run is discarded
        // by replacing the `Lazy`, so the next access fetches a fresh logger.
        if (_loggerLazy.IsValueCreated)
        {
            _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<FavoriteLayerItemController>());
        }
    }

    private readonly IconListViewElement _root;
    private readonly ContextOptionGroup _contextGroup;

    private NamedLocation? _location;
    private readonly Dictionary<string, string> _smartValueArguments = new()
    {
        { "name", string.Empty }
    };
    public FavoriteLayerItemController(IconListViewElement root, ContextOptionGroup options)
    {
        // `RuntimeOnly` is a get-only auto-property, so the constructor is the only place it can
        // be set.
        RuntimeOnly = true;
        _root = root;
        _contextGroup = options;
        
        _root.focusable = true;
        _root.SetImageClass(Sprite_Assets.AssetsLocation);

        _root.DoubleClicked += NavigateToLocation;
        _root.RightClicked += OpenContextOptions;
        _root.LocalizedText = Locale_ListElements.FavoritePlacesLabel.WithArguments(_smartValueArguments);
    }

    public void SetLocation(NamedLocation? location)
    {
        _location = location;
        // A null location writes an empty name into the label arguments.
        _smartValueArguments["name"] = location?.Name.ToString() ?? "";
        // Sets the same `LocalizedString` again through the element's property; the dictionary it
        // formats from already holds the new name.
        _root.LocalizedText = _root.LocalizedText;
    }

    private void NavigateToLocation(EventBase evt)
    {
        if (!_location.HasValue) return;
        // Pans to the favorite's stored latitude, longitude and zoom. A row with no location set
        // does nothing.
        ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(_location.Value.Latitude, _location.Value.Longitude, _location.Value.Zoom);
    }
    
    private void OpenContextOptions(EventBase evt)
    {
        // The location is passed even when it is null, leaving the context group to handle an
        // unset favorite.
        _contextGroup.ActivateContextOptionsGroup(_location);
    }

    public void OnSerialize(VisualElement element)
    {
    }

    public void Bind()
    {
    }

    public void Unbind()
    {
    }

    public bool RuntimeOnly { get; }
    
    public void Dispose()
    {
        _root.DoubleClicked -= NavigateToLocation;
        _root.RightClicked -= OpenContextOptions;
        // Removes the location icon class that the constructor set.
        _root.RemoveImageClass();
    }
}
