/*
 * Base for map context-menu entries whose context is an optional NetworkLocation; such entries
 * always report active.
 */
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Infrastructure.Popup;
using _Absorber.Infrastructure.UI.ContextMenu;
using CoordinateSharp;
using UnityEngine.Pool;

namespace _Absorber.AppUI.ContextOption
{
    public abstract class MapContextOptions : ContextMenuOption<NetworkLocation?>
    {
        public override bool IsActive => true;
        
        /// <summary>
        /// The context is stored as given, null included, so derived entries must check it before
        /// use.
        /// </summary>
        public override void SetContext(NetworkLocation? context) => _context = context;
    }
}
