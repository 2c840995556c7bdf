/*
 * Builds the address search area: a localized title label above a search bar whose go button uses
 * a localized caption. Each build creates a new AddressSearchController, passes it with the search
 * bar to the Ulink initializer, then stores it on the bar before both elements are added to the
 * root.
 */
using _Absorber.AppUI.Builder.Elements;
using _Absorber.AppUI.Builder.Elements.Locale;
using _Absorber.AppUI.Controllers.AddressSearch;
using _Absorber.AppUI.UIBuilder._Abstract;
using _Absorber.AppUI.Utility.Element;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UIElements;
using UlinkExtensions = Ulink.Runtime.UlinkExtensions;

namespace _Absorber.AppUI.UIBuilder.MainView
{
    [CreateAssetMenu(fileName = "newAddressSearch", menuName = "UIBuilder/AddressSearch")]
    public class AddressSearchUIBuilder : UIElementBuilder
    {
        /// <summary>
        /// Localized title text, assigned in the inspector and shown by the label above the search
        /// bar.
        /// </summary>
        [SerializeField] private LocalizedString searchTitleText;
        [SerializeField] private LocalizedString goButtonText;

        protected override void ModifyElement(VisualElement root)
        {
            // Add title label
            var titleLabel = new LocalizedLabel(searchTitleText);

            var searchBar = new SearchBarElement(goButtonText);

            var controller = new AddressSearchController();

            UlinkExtensions.Initialize(controller, searchBar);

            // userData keeps a reference to the controller, so the controller stays reachable as
            // long as the search bar is and can be read back from it.
            searchBar.userData = controller; // Save the controller to the search bar

            // Add all elements to root container
            root.AddChildren(titleLabel, searchBar);
        }
    }
}
