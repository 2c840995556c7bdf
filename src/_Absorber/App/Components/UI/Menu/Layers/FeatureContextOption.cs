/*
 * Base for context-menu options that act on one feature inside a network feature collection.
 * SetContext unpacks the (collection, feature) tuple into two protected properties. By default the
 * option is both active and valid only while both properties are non-null.
 */
using _Absorber.Core.Maps.Features.Network;
using _Absorber.Infrastructure.Network.FeatureCollections;
using _Absorber.Infrastructure.UI.ContextMenu;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Layers
{
    public abstract class FeatureContextOption : ContextMenuOption<(NetworkFeatureCollection, DynamicFeature)>
    {
        protected NetworkFeatureCollection TargetCollection { get; private set; }
        protected DynamicFeature TargetFeature { get; private set; }

        public override bool IsActive => TargetCollection != null && TargetFeature != null;

        public override bool IsValid => TargetCollection != null && TargetFeature != null;

        public override void SetContext((NetworkFeatureCollection, DynamicFeature) context)
        {
            TargetCollection = context.Item1;
            TargetFeature = context.Item2;
        }
    }
}
