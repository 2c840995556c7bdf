/*
 * Builds the About panel's content. SetParameters stores the company, year and app name, and joins
 * the licenses into one string. CreateURLButtons spawns one button per URL entry. Initialize then
 * fills the localized company and license texts and gives each spawned button its click action and
 * label. Buttons spawned after Initialize are never wired.
 */
using System.Collections.ObjectModel;
using TMPro;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Localization;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayAboutHandlerPanel : IsarOverlayPanel
    {
        [SerializeField]
        private TMP_Text _companyText;

        [SerializeField]
        private TMP_Text _licensesText;

        [SerializeField]
        private LocalizedString _companyString;

        [SerializeField]
        private LocalizedString _licenseString;

        [SerializeField]
        private IsarOverlayAboutURLButton _urlButtonPrefab;

        [SerializeField]
        private Transform _urlButtonParent;

        private IsarOverlayAboutHandlerGUIProfile _profile;
        private IsarOverlayAboutHandlerActions _actions;

        /// <summary>
        /// Maps each spawned button to its entry. The keys are new instances, so repeated entries
        /// do not collide.
        /// </summary>
        private Dictionary<IsarOverlayAboutURLButton, IsarOverlayURLButtonContainer> _buttonContainerMap = new ();
        
        private string _companyName;
        private string _copyrightTime;
        private string _appname;
        private string _appversion;
        private string _licenses;

        public void Initialize(IsarOverlayAboutHandlerGUIProfile profile, IsarOverlayAboutHandlerActions actions)
        {
            _profile = profile;
            _actions = actions;

            // The company string is given the company name, year and app name, in that order, as
            // its arguments. The app version is not passed.
            AddLocaIDToLocalizedContent(_companyText.gameObject, _companyString, _companyName, _copyrightTime, _appname);
            AddLocaIDToLocalizedContent(_licensesText.gameObject, _licenseString, _licenses);
            AddLocaIDToButtons();
        }

        public void SetParameters(string company, string copyrightTime, string appname, string appversion, string[] licenses)
        {
            _companyName = company;
            _appname = appname;
            _appversion = appversion;
            _licenses = CreateLicenseText(licenses);
            _copyrightTime = copyrightTime;
        }

        /// <summary>
        /// A null collection spawns nothing. Each call adds new buttons to those already spawned.
        /// </summary>
        public void CreateURLButtons(ReadOnlyCollection<IsarOverlayURLButtonContainer> containers)
        {
            if (containers == null)
            {
                return;
            }
            
            foreach (var container in containers)
            {
                var button = Instantiate(_urlButtonPrefab, _urlButtonParent);
                _buttonContainerMap.Add(button, container);
            }
        }
        
        /// <summary>
        /// Joins the names with ", " and leaves no separator after the last one, so ["MIT",
        /// "Apache"] gives "MIT, Apache" and an empty array gives an empty string.
        /// </summary>
        private string CreateLicenseText(string[] licenses)
        {
            string licensesText = "";
            for (int i = 0; i < licenses.Length; i++)
            {
                var separator = i == licenses.Length - 1 ? "" : ", ";
                licensesText += licenses[i] + separator;
                
            }

            return licensesText;
        }

        private void AddLocaIDToButtons()
        {
            foreach (var urlButton in _buttonContainerMap.Keys)
            {
                var buttonContainer = _buttonContainerMap[urlButton];
                
                // The lambda captures this iteration's entry. It reads _actions when clicked, so a
                // missing OnURLButtonPressed makes the click do nothing.
                urlButton.Initialize(() =>
                {
                    _actions.OnURLButtonPressed?.Invoke(buttonContainer.URL);
                }, buttonContainer.LocaID);
            }
        }
    }
}
