using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using ZLinq;
using _Absorber.AppUI.Controllers._Abstract;
using _Absorber.AppUI.Controllers.TreeLayerBindings.AssetsBindings;
using _Absorber.AppUI.Controllers.TreeLayerBindings.LayerBindings;
using _Absorber.AppUI.Controllers.TreeLayerBindings.TilesetBindings;
using _Absorber.AppUI.Controllers.TreeLayerBindings.VisualsBindings;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Maps.Services;
using _Absorber.Infrastructure.Services.Provider;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings
{
    [UsedImplicitly]
    public class LayersTreeViewController : TreeLayerBindingControllerBase
    {
        /// <summary>
        /// Root order here is display order: the code-built head, then one row per tile service,
        /// then the code-built tail.
        /// </summary>
        protected override List<TreeLayerBindingBase> BuildBaseLayer()
        {
            //load in head of layer bindings created in code
            var resultLayers = new List<TreeLayerBindingBase>
            {
                new VisualsLayerBinding(View),
                new ButtonTreeLayerBindingBase<MapillaryRowItemController>(View),
                new ButtonTreeLayerBindingBase<LabelsRowItemController>(View)
            };
            
            //get list of single model layer services already in the Service Locator 
            var layerServices = ServiceLocator.GetByType<SingleModelLayerDefinition>(x => x.Priority)
                .AsValueEnumerable()
                .Where(service => service is SingleModelTileService)
                .Select(service => service as SingleModelTileService)
                .DistinctBy(x => x.Definition.ServiceName)
                .ToList();
            
            //Add those layers as seperate bindings.
            resultLayers.AddRange(layerServices.Select(layer => new SingleTilesetLayerBinding(View, layer)));
            
            // Tail bindings are always appended after the service-driven rows, whatever services
            // are registered.
            resultLayers.AddRange(new List<TreeLayerBindingBase>
            {
                //load in tail of layer bindings created in code
                new TilesetLayerBinding(View),
                new CameraLayerBinding(View),
                new AssetsLayerBinding(View),
                new DeviceLayerBinding(View)
            });
            //return and add them all!

            return resultLayers;
        }
    }
}
