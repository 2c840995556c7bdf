/*
 * Registers the assembly menu with the hand menubar and closes it when the importer reports that
 * all assembly files were deleted. Start waits for the menubar to finish initializing before
 * adding this mediator under the AssemblyMenu entry. The actions handed to the GUI expose
 * CloseGUI, so the panel closes itself the same way.
 */
using System;
using Cysharp.Threading.Tasks;
using CalriNia.ARES.GlobalGUI;
using CalriNia.ARES.Systems.HandMenu;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.Assembly.Utilities;
using Zenject;

namespace CalriNia.Assembly.GUI
{
	public class AssemblyExtensionPanelGuiMediator : ARESBaseCalriNiaGUIMediator<AssemblyMenuGuiContainer, AssemblyMenuGuiController, AssemblyMenuGuiActions>
	{
		[Inject] private HandMenubarMediator _handMenubarMediator;
		
		private async void Start() 
		{
			await UniTask.WaitUntil(()=> _handMenubarMediator.IsInitialized);

			_handMenubarMediator.AddMenuMediator(new ARESMainMenuInvocationContainer
				{MenuItemID = MainMenuItemId.AssemblyMenu, GUIMediator = this});
			AssemblyImporter.OnAllAssemblyFilesDeleted += AssemblyImporter_AllAssemblyFilesDeleted;
		}

		private void AssemblyImporter_AllAssemblyFilesDeleted()
		{
			CloseGUI();
		}

		protected override AssemblyMenuGuiActions CreateGUIActions() => new AssemblyMenuGuiActions { CloseGUI = CloseGUI };
	}
}
