using Unity.Netcode;

namespace _Absorber.AppUI.Controllers._Abstract
{
    public partial class LayerServiceDataController<TService, TStruct, TDefinition>
    {
        /// <summary>
        /// Any change of the service's layer list (a layer added, removed or switched) rebuilds the
        /// choices, so the popup shows the service's current layers and the active one.
        /// </summary>
        private void OnLayersUpdated(NetworkListEvent<TStruct> changeEvent)
        {
            InitServiceLayers();
        }
    }
}
