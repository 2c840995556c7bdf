/*
 * A view model for the version checker panel that binds a version text and a show-on-start toggle,
 * and offers a close command that calls VersionCheckerMediator. Zenject fills _welcomeModel by
 * field injection before it calls Inject. Inject then runs Initialize, which needs that model to
 * subscribe to its PropertyChanged.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.VeldeLin.Core.Application;
using Peppermint.DataBinding;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.VersionChecker
{
	[CreateAssetMenu(menuName = "DataBinding/ViewModels/VersionCheckerViewModel")]
	public class VersionCheckerViewModel : SerializedViewModelBase
	{
		private string _version = "";

		private bool _showVersionPanelOnStart;

		public string VersionNumberTxt
		{
			get => _version;
			set => SetProperty(ref _version, value, nameof(VersionNumberTxt));
		}

		public bool ShowPanelOnStart
		{
			// Reads false and ignores writes until the model is injected. Writes are stored in the
			// model's ShowVersionPanel, and the local field only feeds the change notification.
			get => _welcomeModel?.ShowVersionPanel ?? false;
			set
			{
				if (_welcomeModel is null)
					return;

				_welcomeModel.ShowVersionPanel = value;
				SetProperty(ref _showVersionPanelOnStart, value, nameof(ShowPanelOnStart));
			}
		}

		private ICommand _closeUiCommand;
		public ICommand CloseUiCommand
		{
			get => _closeUiCommand;
			set => SetProperty(ref _closeUiCommand, value, nameof(CloseUiCommand));
		}

		private VersionCheckerMediator _versionCheckerMediator;

		[Inject] private WelcomeModel _welcomeModel;

		[Inject]
		public void Inject(VersionCheckerMediator mediator)
		{
			_versionCheckerMediator = mediator;

			Initialize();
		}

		private void Initialize()
		{
			// This command has no can-execute delegate.
			_closeUiCommand = new DelegateCommand(CloseUiCommand_Execute);

			_welcomeModel.PropertyChanged += WelcomeModel_PropertyChanged;
		}

		private void CloseUiCommand_Execute()
		{
			_versionCheckerMediator.CloseVersionPanel();
		}

		private void WelcomeModel_PropertyChanged(object sender, string propertyName)
		{
			var model = sender as WelcomeModel;

			// Only Version and ShowVersionPanel are handled; other property names are ignored.
			switch (propertyName)
			{
				case nameof(model.Version):
					_version = model.Version;
					break;
				case nameof(model.ShowVersionPanel):
					ShowPanelOnStart = model.ShowVersionPanel;
					break;
			}
		}
	}
}
