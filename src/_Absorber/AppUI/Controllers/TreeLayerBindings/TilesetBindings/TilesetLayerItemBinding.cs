/*
 * Holds one tile's network status and shows it in a checkbox-and-icon row controller under the
 * tilesets node. The controller is created on initialization with the tileset-packet context-menu
 * group. Bind pushes the stored status to the controller, and UpdateTileStatus replaces the status
 * and pushes it straight away.
 */
using UnityEngine.UIElements;
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Controllers._Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Infrastructure.UI.ContextMenu;
using _Absorber.Infrastructure.Utility;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.TilesetBindings
{
    public class TilesetLayerItemBinding : PooledTreeLayerBindingBase<CheckBoxIconListViewElement>
    {
        private TilesetNetworkManager.NetcodeTileStatus _tileStatus;
        public TilesetNetworkManager.NetcodeTileStatus CurrentStatus => _tileStatus;
        
        TilesetLayerItemController _controller;

        public TilesetLayerItemBinding(TreeView view, TreeTraversalTarget parentTarget, 
            TilesetNetworkManager.NetcodeTileStatus status) : base(view, parentTarget)
        {
            _tileStatus = status;
        }

        protected override void InitializeInternal()
        {
            base.InitializeInternal();
            ScriptableObjectSingleton<DefaultContextOptions>.Instance.TryGetContextOptionGroup(DefaultContextOptionType.Tileset_Packet, out var group);
            _controller = new TilesetLayerItemController(Visuals, group);
        }

        public void UpdateTileStatus(TilesetNetworkManager.NetcodeTileStatus status)
        {
            // The new status is pushed to the controller whenever one exists, even if the row is
            // not bound. Before initialization, only the stored value changes.
            _tileStatus = status;
            _controller?.Bind(_tileStatus);
        }

        
        protected override void Bind()
        {
            _controller?.Bind(_tileStatus);
        }

        protected override void Unbind()
        {
            _controller?.Unbind();
        }

        /// <summary>
        /// After Dispose the controller is null, so later Bind, Unbind and UpdateTileStatus calls
        /// no longer reach it.
        /// </summary>
        public override void Dispose()
        {
            _controller?.Dispose();
            _controller = null;
        }
    }
}
