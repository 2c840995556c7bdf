/*
 * Shows a military-symbol feature as a tooltip built from the feature's sidc attribute, attached
 * under this object and labelled with the feature's name. The centre point is the geometry
 * centroid, with an optional altitude_agl attribute applied as relative altitude.
 * KillVisualization detaches the tooltip and clears the altitude and render-layer state.
 */
using System;
using System.Globalization;
using _Absorber.Core.Extensions;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.GeoJson.Core;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Services.NatoSymbology;
using _Absorber.Core.Singleton;
using _Absorber.Core.Utility;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using _Absorber.Infrastructure.Maps.GeoJson.Manager;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.Network.Render;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using Location = _Absorber.Core.Maps.Locations.Location;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.GeoJson.Impl
{
    [AbsLog]
    public partial class NatoFeatureVisualizer : FeatureObjectVisualizer
    {
        private GameObject _tooltipObject;
        private RenderLayerElement _tooltipRenderLayerElement;
        private ITooltip _tooltip;

        protected override void CreateVisualization(IFeature feature)
        {
            // An absent or invalid sidc keeps the default code, so a tooltip is still built.
            SymbolIdentificationCode sidc = default;
            if (feature.Attributes.TryGetValue("sidc", out string sidcString))
            {
                try
                {
                    sidc = new SymbolIdentificationCode(sidcString);
                }
                catch (Exception e)
                {
                    Logger.Warning(this, $"SIDC is invalid! {e}");
                }
            }

            _tooltip = ScriptableObjectSingleton<FeatureVisualizationMapper>.Instance.NatoTooltipLookup.BuildTooltip(this, sidc);
            _tooltipObject = _tooltip.GameObject;

            // Parenting the tooltip and moving it onto this object makes it follow the feature.
            _tooltipObject.transform.parent = transform;
            _tooltipObject.transform.position = transform.position;

            // The render layer is passed on only when the tooltip carries a RenderLayerElement.
            if (_tooltipObject.TryGetComponent(out _tooltipRenderLayerElement) && _tooltipRenderLayerElement != null)
                _tooltipRenderLayerElement.SetElementParent(renderLayer);
            
            if (feature.Attributes.TryGetValue("name", out string name))
                _tooltip.TooltipLabel = name;

            _tooltip.UseNumberPlate = false;
        }

        protected override Location CalculateCenterPoint()
        {
            Coordinate coordinate = FeatureObject.Geometry.Centroid.Coordinate;
            Location location = coordinate.CoordinateToLocation();

            // An unparsable altitude_agl is ignored and the centroid location is kept. Parsing
            // with the invariant culture reads "12.5" as 12.5 whatever the locale.
            if (FeatureObject.Attributes.TryGetValue("altitude_agl", out string altAglString))
            {
                try
                {
                    float heightAboveGround = float.Parse(altAglString, CultureInfo.InvariantCulture);
                    location.RelativeAltitude = heightAboveGround;
                }
                catch
                {
                    //Do not need to log it, otherwise it's all over the place and it manages to crash unity.
                }
            }
            // HasAltitude depends only on whether the centroid coordinate has an altitude, not on
            // altitude_agl.
            HasAltitude = coordinate.HasAlt();
            return location;
        }

        protected override void KillVisualization()
        {
            // A missing tooltip means nothing was attached, so there is nothing to undo.
            if (_tooltipObject == null)
                return;

            // This only unparents the tooltip; this method neither destroys it nor clears the
            // _tooltip reference.
            _tooltipObject.transform.parent = null;
            HasAltitude = false;
            _tooltipRenderLayerElement = null;
        }

        protected override void UpdateVisualizationGeometry()
        {
        }
    }
}
