/*
 * Acts as the GUI controller for the About tab. The handler first stores the strings, licenses and
 * URL entries here. When the base class builds the panel, InitializePanel passes the strings to
 * the panel before initializing it, and CreatePanelObjects spawns the URL buttons. The panel wires
 * up only the buttons that exist when Initialize runs, so buttons created after that get no click
 * action or localized label.
 */
using System.Collections.ObjectModel;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayAboutGUIController_Isar : IsarOverLayPanelHandlerGUIController, IIsarOverlayAboutHandlerGUIController
    {
        private IsarOverlayAboutHandlerGUIProfile _aboutProfile;
        private IsarOverlayAboutHandlerActions _aboutActions;

        private string _companyName;
        private string _copyrightTime;
        private string _appname;
        private string _appversion;
        private string[] _licenses;
        private ReadOnlyCollection<IsarOverlayURLButtonContainer> _urlButtonContainers;


        /// <summary>
        /// Casts the base panel and throws InvalidCastException if the profile supplies a panel of
        /// another type.
        /// </summary>
        private IsarOverlayAboutHandlerPanel AboutPanel => (IsarOverlayAboutHandlerPanel)Panel;

        public IsarOverlayAboutGUIController_Isar(IsarOverlayAboutHandlerGUIProfile profile, IsarOverlayAboutHandlerActions actions) : base(profile, actions)
        {
            _aboutActions = actions;
            _aboutProfile = profile;
        }

        /// <summary>
        /// Only stores the values. They reach the panel when the base class calls InitializePanel.
        /// </summary>
        public void PrepareAboutPanel(string company, string copyrightTime, string appname, string appversion, string[] licenses)
        {
            _companyName = company;
            _copyrightTime = copyrightTime;
            _appname = appname;
            _appversion = appversion;
            _licenses = licenses;
        }
        
        public void SetURLButtonContainers(ReadOnlyCollection<IsarOverlayURLButtonContainer> containers)
        {
            _urlButtonContainers = containers;
        }
        protected override void InitializePanel()
        {
            // SetParameters must come first, because Initialize builds the localized texts from
            // the stored values.
            AboutPanel.SetParameters(_companyName, _copyrightTime, _appname, _appversion, _licenses);
            AboutPanel.Initialize(_aboutProfile, _aboutActions);
        }
        
        protected override void CreatePanelObjects()
        {
            AboutPanel.CreateURLButtons(_urlButtonContainers);
        }
    }
}
