/*
 * Represents one feature of a network collection as a leaf row in the layer tree. It keeps the
 * owning collection, the feature id, and the LayerPin context option group looked up at
 * construction. These are handed to a GeojsonFeatureLayerController, which the base class creates
 * through CreateController with the row's visuals. Bind only makes sure the checkbox is shown, and
 * Unbind has nothing to undo.
 */
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Controllers._Abstract;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Features;
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Infrastructure.Maps.GeoJson;
using _Absorber.Infrastructure.Maps.GeoJson.DynamicFeatures;
using _Absorber.Infrastructure.Network.FeatureCollections;
using _Absorber.Infrastructure.UI.ContextMenu;
using _Absorber.Infrastructure.Utility;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.GeoJsonBindings
{
    public class GeojsonFeatureLayerBinding : PooledLazyTreeBindingBase<CheckBoxIconListViewElement, GeojsonFeatureLayerController>
    {
        private readonly DynamicFeatureId _featureId;
        private readonly NetworkFeatureCollection _ownerCollection;
        private readonly ContextOptionGroup _contextOptions;
        private GeojsonFeatureLayerController _controller;

        public GeojsonFeatureLayerBinding(TreeView view, TreeTraversalTarget parentTarget, NetworkFeatureCollection ownerCollection, DynamicFeatureId featureId) : base(view, parentTarget)
        {
            _featureId = featureId;
            _ownerCollection = ownerCollection;

            // The lookup result is not checked, so when no LayerPin group is registered
            // _contextOptions keeps the default value and the controller receives that.
            DefaultContextOptions.Instance.TryGetContextOptionGroup(
                DefaultContextOptionType.LayerPin, out _contextOptions);
        }

        protected override void Bind()
        {
            if (!Visuals.UseCheckbox)
            {
                Visuals.UseCheckbox = true;
            }
        }

        protected override void Unbind()
        {
        }

        protected override GeojsonFeatureLayerController CreateController(CheckBoxIconListViewElement visuals)
        {
            return new GeojsonFeatureLayerController(visuals, _ownerCollection, _featureId, _contextOptions);
        }
    }
}
