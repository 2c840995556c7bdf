/*
 * Declares six empty pin-menu option classes, each marked UsedImplicitly and drawing all its
 * behaviour from the generic TilesetPinContextOption base, closed over the tileset option type it
 * names.
 */
using _Absorber.App.Utility;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Doozy.Runtime.Signals;
using JetBrains.Annotations;
using UnityEngine;

namespace _Absorber.AppUI.ContextOption {

    #region TileSet Pin ContextOptions

    /// <summary>
    /// Each class only binds the tileset pin wrapper to one tileset option, so the pin menu reuses
    /// that option's behaviour.
    /// </summary>
    [UsedImplicitly]
    public class TilesetPinSeeNameContextOption : TilesetPinContextOption<SeeTilesetNameContextOption> { }

    [UsedImplicitly]
    public class TilesetPinDateContextOption : TilesetPinContextOption<SeeTilesetDateContextOption> { }

    [UsedImplicitly]
    public class TilesetPinAdjustContextOption : TilesetPinContextOption<AdjustTilesetContextOption> { }

    /// <summary>
    /// The type argument alone decides what this pin option does.
    /// </summary>
    [UsedImplicitly]
    public class TilesetPinNavigateContextOption : TilesetPinContextOption<NavigateToTilesetContextOption> { }

    /// <summary>
    /// Enabling and disabling are two separate wrapped options, each with its own class, not a
    /// single toggle option.
    /// </summary>
    [UsedImplicitly]
    public class TilesetPinEnableContextOption : TilesetPinContextOption<EnableTilesetContextOption> { }

    [UsedImplicitly]
    public class TilesetPinDisableContextOption : TilesetPinContextOption<DisableTilesetContextOption> { }

    #endregion

}
