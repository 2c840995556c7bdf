/*
 * Shows one tile service as a single checkbox row in the layers tree, and keeps only that
 * service's name. A row controller is created from the name on initialization and attached to the
 * pooled Visuals element. Bind and Unbind are passed on to that controller, and they do nothing
 * until initialization has created it.
 */
using UnityEngine.UIElements;
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Controllers._Abstract;
using _Absorber.Core.Services;
using _Absorber.Infrastructure.Maps.Services;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.TilesetBindings
{
    [AbsLogAttribute("")]
    public partial class SingleTilesetLayerBinding : PooledTreeLayerBindingBase<CheckBoxListViewElement>
    {
        private TilesetLayerRowItemController _controller;

        private readonly string _layerName;

        public SingleTilesetLayerBinding(TreeView view, SingleModelTileService service) : base(view)
        {
            // Only the service name is stored, and the service object itself is not kept by this
            // binding.
            _layerName = service.Definition.ServiceName;
        }

        protected override void InitializeInternal()
        {
            base.InitializeInternal();
            _controller = new TilesetLayerRowItemController(_layerName);
            _controller.OnSerialize(Visuals);
        }
        
        protected override void Bind()
        {
            _controller?.Bind();
        }

        protected override void Unbind()
        {
            _controller?.Unbind();
        }
    }
}
