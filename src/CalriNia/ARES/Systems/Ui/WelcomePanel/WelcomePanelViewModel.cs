/*
 * A data-binding view model for the welcome panel that mirrors values from the injected
 * WelcomeModel and exposes five commands that forward button presses to the welcome panel
 * mediator. Zenject field injection supplies the mediators, and the Inject method receives the
 * model, subscribes to its PropertyChanged and builds the commands. Until Inject has run, every
 * command property is null and ShowWelcomePanel reads false and ignores writes. Model changes
 * reach the view through the handler, which copies each known property into the matching bindable
 * property so that SetProperty can raise change notifications.
 */
using System;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.WelcomePanel;
using Peppermint.DataBinding;
using Sirenix.Serialization;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.Ui.WelcomePanel
{
	[CreateAssetMenu(menuName = "DataBinding/ViewModels/WelcomePanelViewModel")]
	public class WelcomePanelViewModel : SerializedViewModelBase
	{
		/// <summary>
		/// This key goes into the LocalizedVariable built from the model's AppName, so a localized
		/// string can look the value up by this name.
		/// </summary>
		private const string LOCA_APP_VARIANT_VARIABLE_NAME = "app-variant";

		/// <summary>
		/// Only the close command uses this mediator; the other four commands go through _mediator,
		/// which is declared further down and injected with the same type.
		/// </summary>
		[Inject] private WelcomePanelMediator _welcomeMediator;

		private bool _isSpaceLicensed;
		public bool IsSpaceLicensed
		{
			get => _isSpaceLicensed;
			set => SetProperty(ref _isSpaceLicensed, value, nameof(IsSpaceLicensed));
		}

		private string _appVersion;
		public string AppVersion
		{
			get => _appVersion;
			set => SetProperty(ref _appVersion, value, nameof(AppVersion));
		}

		private LocalizedVariable _appName;
		public LocalizedVariable AppName
		{
			get => _appName;
			set => SetProperty(ref _appName, value, nameof(AppName));
		}

		private bool _showWelcomePanel;
		/// <summary>
		/// The getter reads straight from the model, so the backing field is only used by
		/// SetProperty to raise the change notification.
		/// </summary>
		[OdinSerialize]
        public bool ShowWelcomePanel
		{
			get => _welcomeModel?.ShowWelcomePanel ?? false;
			set
			{
				if (_welcomeModel is null)
					return;

				_welcomeModel.ShowWelcomePanel = value;
				SetProperty(ref _showWelcomePanel, value, nameof(ShowWelcomePanel));
			}
		}

		private ICommand _importModelCommand;
		public ICommand ImportModelCommand
		{
			get => _importModelCommand;
			set => SetProperty(ref _importModelCommand, value, nameof(ImportModelCommand));
		}

		private ICommand _loadSpaceCommand;
		public ICommand LoadSpaceCommand
		{
			get => _loadSpaceCommand;
			set => SetProperty(ref _loadSpaceCommand, value, nameof(LoadSpaceCommand));
		}

		private ICommand _startSessionCommand;
		public ICommand StartSessionCommand
		{
			get => _startSessionCommand;
			set => SetProperty(ref _startSessionCommand, value, nameof(StartSessionCommand));
		}

		private ICommand _activateLicenseCommand;
		public ICommand ActivateLicenseCommand
		{
			get => _activateLicenseCommand;
			set => SetProperty(ref _activateLicenseCommand, value, nameof(ActivateLicenseCommand));

		}

		private ICommand _closePanelCommand;
		public ICommand ClosePanelCommand
		{
			get => _closePanelCommand;
			set => SetProperty(ref _closePanelCommand, value, nameof(ClosePanelCommand));

		}

		[Inject] private WelcomePanelMediator _mediator;
		private WelcomeModel _welcomeModel;

		/// <summary>
		/// The commands are assigned to their backing fields here rather than through the
		/// properties, so building them raises no change notifications.
		/// </summary>
		[Inject]
		public void Inject(WelcomeModel model)
		{
			_welcomeModel = model;

			_welcomeModel.PropertyChanged += WelcomeModel_PropertyChanged;

			InitializeCommands();
		}
		/// <summary>
		/// The nameof labels resolve to plain member names at compile time, so the switch compares
		/// constant strings. Any property name that is not listed is ignored.
		/// </summary>
		private void WelcomeModel_PropertyChanged(object model, string propertyName)
		{
			var welcomeModel = model as WelcomeModel;
			switch (propertyName)
			{
				case nameof(welcomeModel.AppVersion):
					AppVersion = welcomeModel.AppVersion;
					break;

				case nameof(welcomeModel.AppName):
					// A new wrapper is built on every AppName change, pairing the fixed variable
					// key with the model's current name.
					AppName = new LocalizedVariable
					{
						VariableName = LOCA_APP_VARIANT_VARIABLE_NAME,
						Value = welcomeModel.AppName
					};
					break;

				case nameof(welcomeModel.ShowWelcomePanel):
					// Going through the setter also writes the same value back into the model's
					// ShowWelcomePanel.
					ShowWelcomePanel = welcomeModel.ShowWelcomePanel;
					break;
				case nameof(welcomeModel.IsSpaceLicensed):
					IsSpaceLicensed = welcomeModel.IsSpaceLicensed;
					break;
			}
		}

		/// <summary>
		/// Each DelegateCommand pairs an execute method with a can-execute method. All five
		/// can-execute methods return true, so the buttons are never disabled by the view model.
		/// </summary>
		private void InitializeCommands()
		{
			_importModelCommand = new DelegateCommand(ImportModelCommand_Execute, ImportModelCommand_CanExecute);
			_loadSpaceCommand = new DelegateCommand(LoadSpaceCommand_Execute, LoadSpaceCommand_CanExecute);
			_startSessionCommand = new DelegateCommand(StartSessionCommand_Execute, StartSessionCommand_CanExecute);
			_activateLicenseCommand = new DelegateCommand(ActivateLicenseCommand_Execute, ActivateLicenseCommand_CanExecute);
			_closePanelCommand = new DelegateCommand(ClosePanelCommand_Execute, ClosePanelCommand_CanExecute);
		}

		private void ClosePanelCommand_Execute()
		{
			_welcomeMediator.CloseWelcomePanel();
		}

		private bool ClosePanelCommand_CanExecute()
		{
			return true;
		}

		/// <summary>
		/// The method is async void, so the command returns to the binder at the first await and
		/// the file importer finishes on its own.
		/// </summary>
		private async void ImportModelCommand_Execute()
		{
			await _mediator.OpenFileImporterAsync();
		}

		private bool ImportModelCommand_CanExecute()
		{
			return true;
		}

		private void LoadSpaceCommand_Execute()
		{
			_mediator.OpenSceneLoader();
		}

		private bool LoadSpaceCommand_CanExecute()
		{
			return true;
		}

		private void StartSessionCommand_Execute()
		{
			_mediator.OpenSessionWindow();
		}

		private bool StartSessionCommand_CanExecute()
		{
			return true;
		}

		private void ActivateLicenseCommand_Execute()
		{
			_mediator.OpenLicensePanel();
		}

		private bool ActivateLicenseCommand_CanExecute()
		{
			return true;
		}
	}
}
