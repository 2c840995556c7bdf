using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;

namespace _Absorber.AppUI.UIBuilder.Popups
{
    public partial class AssetMenuBuilder
    {
        /// <summary>
        /// Fills the open menu from a locatable's save state (the inverse of
        /// GetMapLocatableCreationArguments): name, location, affiliation, description and video URL.
        /// A saved name other than the blueprint's counts as the user's own name.
        /// </summary>
        private void LoadMapLocatableState(MapLocatableSaveState state)
        {
            if (_menuController == null) return;

            var locatableName = state.locatableName.ToString();
            _menuController.LocatableName = locatableName;
            _menuController.HasCustomName = locatableName != state.blueprintName.ToString();
            _menuController.Location = state.locatableInfo;

            MapLocatablePropertiesSerialized properties = state.properties;
            if (properties == null) return;

            if (properties.TryGetValueOfProperty(out MapLocatableIdentificationProperty identification))
                _menuController.Symbol = _menuController.Symbol.ApplyDataValue(identification.IdentificationCode);
            if (properties.TryGetValueOfProperty(out MapLocatableDescriptionProperty description))
                _menuController.Description = description.Description;
            if (properties.TryGetValueOfProperty(out MapLocatableVideoStreamProperty video))
                _menuController.VideoUrl = video.VideoUrl;
        }
    }
}
