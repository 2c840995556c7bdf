/*
 * Mediates the license menu: Initialize has the base build a LicenseMenuController from the
 * serialized containers, and OpenGUI and CloseGUI run the base steps before forwarding to that
 * controller. The actions given to the GUI route its close request back to this manager's
 * CloseGUI.
 */
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Systems.LicenseManagement
{
    public class LicenseMenuManager : BaseCalriNiaGUIMediator
    {
        [Header("GuiContainers")]
        [SerializeField] private List<LicenseMenuGUIContainer> _guiContainers = new List<LicenseMenuGUIContainer>();

        private LicenseMenuController _licenseMenuController;

        public override void Initialize()
        {
            base.Initialize();
            InitializeGuiParameters<LicenseMenuGUIContainer, LicenseMenuActions, LicenseMenuController>(_guiContainers, out var _, out var _, out _licenseMenuController);
        }

        public override void OpenGUI()
        {
            base.OpenGUI();
            // The anchor is handed over before opening so the window is created at it.
            _licenseMenuController.SetGuiAnchor(base.GuiAnchor);
            _licenseMenuController.OpenGUI();
        }

        public override void CloseGUI()
        {
            base.CloseGUI();
            _licenseMenuController.CloseGui();
        }

        public override CalriNiaGUIActions SetGuiActions()
        {
            return new LicenseMenuActions
            {
                CloseGUI = CloseGUI,
            };
        }
    }
}
