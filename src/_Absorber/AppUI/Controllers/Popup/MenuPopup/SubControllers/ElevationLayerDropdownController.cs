/*
 * Specialises the generic layer-service data controller for elevation layers by fixing its
 * service, network data and definition types. The constructor only hands the service manager to
 * the base class.
 */
using _Absorber.AppUI.Controllers._Abstract;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Services.Definition;
using _Absorber.Infrastructure.Managers.Network.Maps.Layers;
using Microsoft.Extensions.Logging;

namespace _Absorber.AppUI.Controllers.Popup.MenuPopup.SubControllers
{
	[AbsLog]
	public class ElevationLayerDropdownController : LayerServiceDataController<ElevationServicesNetworkManager, NetworkElevationLayerData, ElevationLayerDefinition>
	{
		public ElevationLayerDropdownController(ElevationServicesNetworkManager serviceInstance) 
			: base(serviceInstance)
		{ }
		
	}
}
