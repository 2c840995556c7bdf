/*
 * Builds the Tilesets parent node of the layers tree, with one child row for each entry in the
 * network tileset manager's VisibleTileNames list. On initialization it copies that list into
 * child bindings, adding each one without a tree rebuild, and then subscribes OnTilesetListUpdated
 * to list changes. Dispose disposes the children and clears the backing list, and it unsubscribes
 * only when the manager was captured and its singleton is still built.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UIElements;
using ZLogger;
using _Absorber.AppUI.Components.Feedbacks.Label;
using _Absorber.AppUI.Controllers._Abstract;
using _Absorber.Core.Network;
using _Absorber.Infrastructure.Managers.Map;
using _Absorber.Infrastructure.UI.ContextMenu;
using _Absorber.Infrastructure.Utility;
using Unity.Netcode;
using ExecuteCommandEvent = UnityEngine.UIElements.ExecuteCommandEvent;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.TilesetBindings
{
    [AbsLogAttribute("")]
    public partial class TilesetLayerBinding : PooledTreeLayerBindingBase<StyledLabelPlain>
    {
        private TilesetNetworkManager _manager;
        /// <summary>
        /// Holds the child bindings at the same indices as the manager's list, so each one can be
        /// found and disposed later.
        /// </summary>
        private readonly List<TilesetLayerItemBinding> _backingList = new();


        public TilesetLayerBinding(TreeView view) : base(view)
        {
        }

        protected override void InitializeInternal()
        {
            base.InitializeInternal();
            Visuals.LocalizedText = Locale_Titles.Tilesets;
            
            // When the network singleton is not ready, the node keeps only its title and has no
            // children, and _manager stays null. The warning is logged only while the application
            // is playing.
            if (!AbsorberNetworkSingleton<TilesetNetworkManager>.Initialized)
            {
                if (Application.isPlaying)
                {
                    Logger.ZLogWarning($"Could not access singleton to build controller!");
                }
                return;
            }

            _manager = AbsorberNetworkSingleton<TilesetNetworkManager>.Instance;
            var fromManager = _manager.VisibleTileNames;

            for (var i = 0; i < fromManager.Count; i++)
            {
                var binding = new TilesetLayerItemBinding(View, TreeTraversalTarget, fromManager[i]);
                // Inserting at index i into a list that holds exactly i items appends the binding,
                // so backing index 2 matches manager entry 2. Passing rebuild as false stops the
                // tree from rebuilding once per child.
                _backingList.Insert(i, binding);
                AddTileset(binding, i, false);
            }

            // The subscription is made only after the initial children exist, so the handler
            // starts from a populated backing list.
            _manager.VisibleTileNames.OnListChanged += OnTilesetListUpdated;
        }

        private void AddTileset(TilesetLayerItemBinding binding, int index = -1, bool rebuild = true)
        {
            AddChild(binding, index, rebuild);
        }

        public override void Dispose()
        {
            base.Dispose();

            foreach (var item in _backingList)
            {
                item.Dispose();
            }
            
            _backingList.Clear();

            // If the singleton never initialized, _manager stays null. The unsubscribe is skipped
            // in that case.
            if (_manager != null && AbsorberNetworkSingleton<TilesetNetworkManager>.IsBuilt)
            {
                _manager.VisibleTileNames.OnListChanged -= OnTilesetListUpdated;
            }
        }
    }
}
