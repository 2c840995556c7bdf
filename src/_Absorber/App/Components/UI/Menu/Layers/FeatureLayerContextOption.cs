/*
 * Base for context-menu options that act on a whole network feature collection. SetContext stores
 * it, and by default the option is active and valid whenever it is non-null.
 */
using _Absorber.Infrastructure.Network.FeatureCollections;
using _Absorber.Infrastructure.UI.ContextMenu;
using UnityEngine;

namespace _Absorber.App.Components.UI.Menu.Layers
{
    public abstract class FeatureLayerContextOption : ContextMenuOption<NetworkFeatureCollection>
    {
        protected NetworkFeatureCollection TargetCollection { get; private set; }

        public override bool IsActive => TargetCollection != null;

        public override bool IsValid => TargetCollection != null;

        public override void SetContext(NetworkFeatureCollection context)
        {
            TargetCollection = context;
        }
    }
}
