/*
 * Flattens a network render layer into a managed string name and a bool status that ordinary
 * serializers can store.
 */
using System;
using _Absorber.Infrastructure.Managers.Network.Render;
using Unity.Collections;

namespace _Absorber.Infrastructure.Managers.SaveAndLoad
{
	[Serializable]
	internal record struct JsonRenderLayer
	{
		public string layerName;
		public bool renderStatus;

		public JsonRenderLayer(RenderLayerManager.NetworkRenderLayer layer)
		{
			// Converts the layer's name to a regular string.
			layerName = layer.layerName.ToString();
			renderStatus = layer.renderStatus;
		}
	}
}
