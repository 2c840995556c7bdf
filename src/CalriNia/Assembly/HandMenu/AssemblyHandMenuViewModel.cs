/*
 * Exposes whether the assembly hand menu is visible, and which anchor it should follow, as
 * bindable properties, driven by the hand menubar's open and close events. Inject receives the
 * work instructions model and the menubar mediator. It then starts AttachBindingsAsync, which
 * waits until the mediator reports it is initialized before subscribing to the controller events
 * and creating the open command. Opening the menubar GUI element sets the anchor and shows the
 * menu, but only when assemblies have been imported. Closing it hides the menu and clears the
 * anchor.
 */
using System;
using Cysharp.Threading.Tasks;
using CalriNia.Assembly.Scripts.DataBinding.MVVM;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.ARES.Systems.HandMenu;
using Peppermint.DataBinding;
using UnityEngine;
using Zenject;

namespace CalriNia.Assembly.HandMenu
{
    [CreateAssetMenu(menuName = "DataBinding/ViewModels/Assembly Hand Menu ViewModel")]
    public class AssemblyHandMenuViewModel : SerializedViewModelBase
    {
        private WorkInstructionsModel _workInstructionsModel;
        private HandMenubarMediator _handMenubarMediator;

        #region Properties

        private bool _isHandMenuVisible;

        /// <summary>
        /// Indicates whether the hand menu is shown or not.
        /// </summary>
        public bool IsHandMenuVisible
        {
            get => _isHandMenuVisible;
            set => SetProperty(ref _isHandMenuVisible, value);
        }

        private Transform _handMenuAnchor;

        public Transform HandMenuAnchor
        {
            get => _handMenuAnchor;
            set => SetProperty(ref _handMenuAnchor, value);
        }
        
        private ICommand _openAssemblyMenuCommand;
        public ICommand OpenAssemblyMenuCommand
        {
            get => _openAssemblyMenuCommand;
            set => SetProperty(ref _openAssemblyMenuCommand, value);
        }
        
        #endregion
        
        [Inject]
        public void Inject(WorkInstructionsModel workInstructionsModel, HandMenubarMediator handMenubarMediator)
        {
            _workInstructionsModel = workInstructionsModel;
            _handMenubarMediator = handMenubarMediator;
            AttachBindingsAsync();
        }

        /// <summary>
        /// Runs without being awaited, so Inject returns at once. Until the mediator is
        /// initialized, no events are handled and OpenAssemblyMenuCommand stays null.
        /// </summary>
        private async void AttachBindingsAsync()
        {
            // The menu starts hidden, so nothing is shown before the menubar events can arrive.
            IsHandMenuVisible = false;

            await UniTask.WaitUntil(() => _handMenubarMediator.IsInitialized);

            _handMenubarMediator.HandMenubarController.OpenedGui += HandMenubarController_Opened;
            _handMenubarMediator.HandMenubarController.ClosedGui += HandMenubarController_Closed;

            // The command is created only after initialization. Views bound before then see a null
            // command.
            OpenAssemblyMenuCommand = new DelegateCommand(Command_OpenAssemblyMenu);
        }

        private void Command_OpenAssemblyMenu()
        {
            // Opening the training menu item is skipped while the mediator is uninitialized.
            if (_handMenubarMediator.IsInitialized)
            {
                _handMenubarMediator.OpenMenuItem(MainMenuItemId.Training);
            }
        }

        private void HandMenubarController_Closed(object sender,
            CalriNia.VeldeLin.Core.GUI.ICalriNiaGUIElement guiElement)
        {
            // The controller raises these events for other GUI elements too. Only the hand menubar
            // element affects this menu.
            if (!(guiElement is HandMenubarGUIElement))
                return;

            IsHandMenuVisible = false;
            // The anchor is cleared on close, so a stale menubar transform is not kept as the
            // target.
            HandMenuAnchor = null;
        }

        private void HandMenubarController_Opened(object sender,
            CalriNia.VeldeLin.Core.GUI.ICalriNiaGUIElement guiElement)
        {
            // Without imported assemblies the menu stays hidden and the anchor is unchanged, even
            // when the menubar opens.
            if (!(guiElement is HandMenubarGUIElement) || !_workInstructionsModel.HasImportedAssemblies)
                return;

            HandMenuAnchor = guiElement.GameObject.transform;
            IsHandMenuVisible = true;
        }
    }
}
