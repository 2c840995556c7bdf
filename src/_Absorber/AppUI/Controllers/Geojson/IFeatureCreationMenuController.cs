/*
 * Controller events for a feature-creation menu: create on a named layer, cancel, and geometry
 * updated.
 */
using System;
using Ulink.Runtime;

namespace _Absorber.AppUI.Controllers.Geojson
{
    public interface IFeatureCreationMenuController : IUlinkController
    {
        event Action<LayerName> CreateFeature;
        event Action            CancelFeature;
        event Action            GeometryUpdated;
    }
}
