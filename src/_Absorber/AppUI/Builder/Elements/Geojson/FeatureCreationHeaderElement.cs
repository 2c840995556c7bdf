/*
 * Header for feature-creation popups whose HeaderType swaps a single style entry on the header's
 * Icon, so the icon shows the kind of feature being created.
 */
using _Absorber.AppUI.Builder.Elements.CompoundComponents.Header;
using _Absorber.AppUI.Utility.Element;
using _Absorber.Core.Extensions.Logging;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.UIElements;

namespace _Absorber.AppUI.Builder.Elements.Geojson
{
    [UsedImplicitly]
    [UxmlElement, AbsLog("")]
    public partial class FeatureCreationHeaderElement : GenericHeader
    {
        /// <summary>
        /// Last entry applied to Icon; it stays null until HeaderType is first set, and the getter
        /// then falls back to GeojsonPoint.
        /// </summary>
        private StyleEntry _headerType;

        [UxmlAttribute]
        [UsedImplicitly]
        public StyleEntry HeaderType
        {
            get => _headerType ?? Sprite_GeoJSON.GeojsonPoint;
            set
            {
                // Returning on an equal value stops the same entry being removed and then added
                // again.
                if (_headerType == value) return;

                if (_headerType != null) Icon.RemoveClass(_headerType);

                Icon.AddClass(value);
                _headerType = value;
            }
        }
    }
}
