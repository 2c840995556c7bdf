/*
 * Runs the About tab. On initialization it takes the first GUI container and creates its
 * controller, then gathers the company name, product name, current year and app version. It passes
 * these, with the serialized licenses and URL entries, to the controller before the panel is
 * built. The actions returned by SetGuiActions close the tab and open a pressed button's URL.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Systems.AppInitialization;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using Zenject;
using UnityEngine.Localization;

using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Systems.IsarIntegration
{
    public class IsarOverlayAboutHandler : IsarOverlayTabMediator
    {
        [SerializeField]
        private string[] _licenses;

        [SerializeField]
        private List<IsarOverlayURLButtonContainer> _urlContainers;
        
        private IIsarOverlayAboutHandlerGUIController _isarOverlayAboutHandlerGuiController;
        protected override IIsarOverlayPanelHandlerGUIController GUIElementGUIController => _isarOverlayAboutHandlerGuiController;
        
        private IsarOverlayPanelHandlerGUIContainer _guiContainer;
        
        private string _company;
        private string _copyrightTime;
        private string _appversion;
        private string _appname;
        
        protected override void InitializeSelf()
        {
            // First throws InvalidOperationException if no GUI container is configured.
            _guiContainer = _GUIContainers.First();
            // The actions output is discarded, and the field receives the container again.
            InitializeGuiParameters(_guiContainer, out _guiContainer, out IsarOverlayAboutHandlerActions _, out _isarOverlayAboutHandlerGuiController);
            InitializeStringParameters();
            // The null-conditional calls skip both steps if no controller was produced.
            _isarOverlayAboutHandlerGuiController?.PrepareAboutPanel(_company, _copyrightTime, _appname, _appversion, _licenses);
            // AsReadOnly wraps the serialized list without copying it, so later edits to the list
            // show through the wrapper.
            _isarOverlayAboutHandlerGuiController?.SetURLButtonContainers(_urlContainers.AsReadOnly());
        }

        public override CalriNiaGUIActions SetGuiActions()
        {
            return new IsarOverlayAboutHandlerActions()
            {
                CloseGUI = CloseGUI,
                OnURLButtonPressed = OnURLButtonPressed
            };
        }

        private void InitializeStringParameters()
        {
            _company = Application.companyName;
            _appname = Application.productName;
            // Read from the local clock when the tab initializes, so the year shown is the year at
            // that moment.
            _copyrightTime = DateTime.Now.Year.ToString();
            _appversion = CalnoDex.GetVersion();
        }
        
        private void OnURLButtonPressed(string url)
        {
            // Hands the URL to Unity, which passes it to the platform's default handler, usually a
            // browser.
            Application.OpenURL(url);
        }
    }
}
