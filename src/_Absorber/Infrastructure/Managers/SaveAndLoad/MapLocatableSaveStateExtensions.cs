/*
 * Builds a save-state snapshot of a map locatable from its blueprint name and address, object
 * name, map coordinates, render rotation, properties and, optionally, its networked instance id.
 */
using System.Text.Json;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using UnityEngine;
using Unity.Collections;

namespace _Absorber.Infrastructure.Managers.SaveAndLoad
{
	public static class MapLocatableSaveStateExtensions
	{
		public static MapLocatableSaveState GetSaveState(this UniversalMapLocatable locatable, bool loadGuid = true)
		{
			// Stays 0 when loadGuid is false or the locatable has no networked bridge component,
			// so the snapshot then carries no instance id.
			long guid = 0;

			if(loadGuid && locatable.TryGetMapLocatableComponent(out UniversalNetworkedMapLocatableBridge bridge))
				guid = bridge.GetGuid;

			return new()
			{
				blueprintName = locatable.baseBlueprint.BlueprintName,
				blueprintGuid = locatable.baseBlueprint.BlueprintAddress,
				locatableName = locatable.name,
				locatableInfo = locatable.MapCoords.ToNetworkLocation(),
				localRenderRot = locatable.RenderContainer.transform.localRotation,
				instanceGuid = guid,
				properties = locatable.LocatableProperties.Properties,
			};
		}
	}
}
