/*
 * Drives one list row for a map locatable: it shows a localized label, an icon and, for devices, a
 * battery suffix, and it turns right-clicks into a context menu and double-clicks into a map pan.
 * The label is a smart string built once over `_smartValueArguments`. Later updates change that
 * dictionary in place and call `RefreshString`, so the same string re-renders with the new name or
 * battery text. The constructor subscribes to property and battery events and does a first
 * refresh. `Dispose` detaches those handlers and clears the row's icon.
 */
using System;
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.App.MapLocatables.Tooltip;
using _Absorber.Core.Devices.Messages.MessageStructs;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Services.NatoSymbology;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.UI.ContextMenu;
using System.Collections.Generic;
using UnityEngine.Localization;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.AssetsBindings;

public class AssetLayerItemController : IDisposable
{
    /// <summary>
    /// Nullable because `Dispose` sets it to null; each handler checks it, so an event that arrives
    /// after disposal returns without touching the row.
    /// </summary>
    private UniversalMapLocatable? _locatable;
    
    private readonly IconListViewElement _root;
    private readonly ContextOptionGroup _contextGroup;
    private readonly List<IContextMenuOption>? _additionalContextGroup;
    /// <summary>
    /// The localized label reads this dictionary by reference through `WithArguments`. Both keys
    /// start empty, so the label can be formatted before any name or battery value is known.
    /// </summary>
    private readonly Dictionary<string, string> _smartValueArguments = new()
    {
        { "name", string.Empty },
        { "battery", string.Empty }
    };
    /// <summary>
    /// Set only when the locatable is a `UniversalDevice`; for other locatables it stays null and
    /// no battery suffix is ever written.
    /// </summary>
    private readonly CachedValue<NetworkedBatteryStatus>? _batteryStatus;

    public AssetLayerItemController(IconListViewElement root, UniversalMapLocatable locatable)
    {
        _root = root;
        _contextGroup = locatable.baseBlueprint.MapLocatableContextOptions;
        _additionalContextGroup = locatable.baseBlueprint.AdditionalContextOptions;
        
        _root.focusable = true;
        _root.RightClicked += OpenContextOptions;
        _root.DoubleClicked += NavigateToLocation;
        
        _locatable = locatable;
        _locatable.LocatableProperties.OnPropertiesUpdated += RefreshData;
        
        if (_locatable is UniversalDevice)
        {
            _batteryStatus = _locatable.GetOrCreateMapLocatableCachedValue<NetworkedBatteryStatus>();
            _batteryStatus.OnValueChanged += RefreshBatteryStatus;
            // Skips the initial battery refresh when no status has arrived yet (the value equals
            // its default), leaving the battery argument empty.
            if (_batteryStatus.LastKnownValue != default)
            {
                RefreshBatteryStatus(_batteryStatus.LastKnownValue);
            }
            
            _root.LocalizedText = Locale_ListElements.DeviceLabel.WithArguments(_smartValueArguments);
        }
        else
        {
            _root.LocalizedText = Locale_ListElements.MapLocatableLabel.WithArguments(_smartValueArguments);
        }
        
        // Fills the name and icon once at construction; after that, `OnPropertiesUpdated` triggers
        // the same method.
        RefreshData();
    }

    public void Bind()
    {
    }

    public void Unbind()
    {
    }

    private void OpenContextOptions(EventBase evt)
    {
        _contextGroup.ActivateContextOptionsGroup(_locatable, additionalOptions: _additionalContextGroup);
    }

    private void NavigateToLocation(EventBase evt)
    {
        if (_locatable == null) return;

        Location deviceLocation = _locatable.MapCoords;
        // Pans to the locatable's coordinates but passes the map's current zoom level, so only the
        // centre moves.
        ActiveMap.NetworkRPC.UpdateMapLocationSmooth_ServerRPC(deviceLocation.Latitude, deviceLocation.Longitude, ActiveMap.Current.GetZoomLevel());
    }
    
    private void RefreshData()
    {
        if (_locatable == null) return;
        
        string name;
        // Uses the name property when present and non-null, and otherwise falls back to the
        // blueprint's English name.
        if (_locatable.LocatableProperties.TryGetValueOfProperty<MapLocatableNameProperty>(out var deviceName) &&
            deviceName.Name != null)
        {
            name = deviceName.Name;
        }
        else
        {
            name = _locatable.baseBlueprint.GetEnglishName;
        }
        
        // The icon is reloaded on every property update because the identification property it
        // depends on can change along with the name.
        LoadSpriteFromSymbols();
        
        _smartValueArguments["name"] = name;
        _root.LocalizedText.RefreshString();
        _root.MarkDirtyRepaint();
    }
    
    private void RefreshBatteryStatus(NetworkedBatteryStatus newStatus)
    {
        if (_locatable == null || _batteryStatus == null) return;
        // Reads the cached last known value rather than the `newStatus` argument. A value of 73
        // gives " (73%)"; 0 or less gives an empty suffix, so a flat battery shows no percentage.
        float percent = _batteryStatus.LastKnownValue.remainingPercentage;
        string str = percent > 0 ? $" ({percent}%)" : string.Empty;
        _smartValueArguments["battery"] = str;
        _root.LocalizedText.RefreshString();
        _root.MarkDirtyRepaint();
    }
    
    private void LoadSpriteFromSymbols()
    {
        if (_locatable == null) return;
        
        var lookup = NatoTooltipSymbologyLookup.Instance;
        if (lookup == null) return;
        
        // Prefers the identification code from the locatable's properties and falls back to the
        // blueprint's symbol code; when both are null, the current icon is left as it is.
        var identificationCode = _locatable.LocatableProperties.TryGetValueOfProperty<MapLocatableIdentificationProperty>(out var deviceId) &&
                                     deviceId.IdentificationCode != null ?
            deviceId.IdentificationCode :
            _locatable.baseBlueprint.symbolIdentificationCode;

        if (identificationCode == null) return;
        
        var sprite = lookup.GetFrame(identificationCode.Value);
        // When the lookup has no frame for the code, the previous icon stays in place.
        if (sprite == null) return;
        _root.IconSprite = sprite;
    }

    public void Dispose()
    {
        if (_locatable != null)
        {
            _locatable.LocatableProperties.OnPropertiesUpdated -= RefreshData;
        }
        
        _root.RightClicked -= OpenContextOptions;
        _root.DoubleClicked -= NavigateToLocation;
        // Clears the icon and image class so the element no longer shows this locatable's graphics
        // after the controller is gone.
        _root.IconSprite = null;
        _root.RemoveImageClass();
        _locatable = null;
        
        if (_batteryStatus != null)
        {
            _batteryStatus.OnValueChanged -= RefreshBatteryStatus;
        }
    }
}
