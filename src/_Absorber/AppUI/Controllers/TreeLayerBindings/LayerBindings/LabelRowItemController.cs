/*
 * Two row controllers for map layers, each naming its layer through LayerName, setting a localized
 * title on the row when bound and clearing it on unbind; the base controller handles the rest.
 */
using _Absorber.AppUI.Builder.Elements.Lists;
using _Absorber.AppUI.Controllers._Abstract;
using _Absorber.Core.Extensions.Logging;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;

namespace _Absorber.AppUI.Controllers.TreeLayerBindings.LayerBindings
{
    [UsedImplicitly]
    public class LabelsRowItemController : LayerRowItemController<CheckBoxListViewElement>
    {
        protected override string LayerName => "point";

        public override void Bind()
        {
            base.Bind();
            Root.LocalizedText = Locale_Titles.Labels;
        }

        public override void Unbind()
        {
            base.Unbind();
            // Cleared after the base unbind so the row holds no title once released.
            Root.LocalizedText = null;
        }
    }
    
    [UsedImplicitly]
    [AbsLog]
    public class MapillaryRowItemController : LayerRowItemController<CheckBoxListViewElement>
    {
        protected override string LayerName => "mapillary";

        public override void Bind()
        {
            base.Bind();
            Root.LocalizedText = Locale_Titles.Mapillary;
        }

        public override void Unbind()
        {
            base.Unbind();
            Root.LocalizedText = null;
        }

    }
}
