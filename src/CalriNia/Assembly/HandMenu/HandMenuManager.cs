/*
 * Shows and hides a HandMenuUI object alongside the hand menubar. Start hides the menu first and
 * wires its button to open the training menu item. After the mediator reports it is initialized,
 * Start subscribes to the menubar controller's open and close events. Those events call OpenGUI
 * with the menubar element's transform as the anchor, or call CloseGUI. Both methods are public
 * and can also be called directly.
 */
using UnityEngine;
using Zenject;
using CalriNia.Assembly.GUI;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.HandMenu;

namespace CalriNia.Assembly.HandMenu
{
    public class HandMenuManager : MonoBehaviour
    {
        [Inject]
        private HandMenubarMediator _handMenubarMediator;
        [Inject]
        private AssemblyExtensionPanelGuiMediator _assemblyPanelGuiMediator;

        [SerializeField]
        private HandMenuUI _assemblyHandMenu;

        public async void Start()
        {
            // Hiding first ensures the menu is inactive with no override while the mediator is
            // still initializing.
            CloseGUI();
            _assemblyHandMenu.OpenGuiButton.OnClick.AddListener(OnClicked_OpenGui);
            
            // wait for the initialization of the HandMenu
            await UniTask.WaitUntil(() => _handMenubarMediator.IsInitialized == true);
            _handMenubarMediator.HandMenubarController.OpenedGui += HandMenubarController_Opened;
            _handMenubarMediator.HandMenubarController.ClosedGui += HandMenubarController_Closed;
        }

        private void OnClicked_OpenGui()
        {
            _handMenubarMediator.OpenMenuItem(MainMenuItemId.Training);
        }

        #region GuiHandling
        private void HandMenubarController_Closed(object sender, CalriNia.VeldeLin.Core.GUI.ICalriNiaGUIElement guiElement)
        {
            if (!(guiElement is HandMenubarGUIElement))
                return;
            
            CloseGUI();
        }

        private void HandMenubarController_Opened(object sender, CalriNia.VeldeLin.Core.GUI.ICalriNiaGUIElement guiElement)
        {
            if (!(guiElement is HandMenubarGUIElement))
                return;
            
            // Unlike the view model, this opens whenever the menubar element opens, with no
            // imported-assembly check.
            OpenGUI(guiElement.GameObject.transform);
        }

        /// <summary>
        /// Opens gui at an anchor
        /// </summary>
        public void OpenGUI(Transform anchor)
        {
            // The anchor is set before activation, so the solver already targets the menubar
            // transform when the menu appears.
            _assemblyHandMenu.SolverHandler.TransformOverride = anchor;
            _assemblyHandMenu.gameObject.SetActive(true);
        }

        /// <summary>
        /// closes gui
        /// </summary>
        public void CloseGUI()
        {
            _assemblyHandMenu.gameObject.SetActive(false);
            _assemblyHandMenu.SolverHandler.TransformOverride = null;
        }
        #endregion
    }
}
