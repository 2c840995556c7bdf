/*
 * Lets the user choose the base and stacked objects for the stacking tool. A button press arms a
 * pick for one element: it swaps the button label to a cancel text, registers with the mediator
 * for selection events and, in PointAndCommit mode, switches interaction to Wide, while a second
 * press cancels. Incoming selections pass through UpdateSelection, which rejects non-model items,
 * items from the wrong source for the current mode, and objects already in use. It then attaches a
 * bounding box to the chosen model and records its name. DisableSelection is the shared exit, and
 * mode changes and remote picks go through RPCs and MultiUserUpdateSelection.
 */
using CalriNia.ARES.Runtime.GlobalGUI.DataBinding;
using CalriNia.ARES.Systems.Tools.BoundingBoxWidget;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.HierarchyService;
using Peppermint.DataBinding;
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.StackTool
{
	/// <summary>
	/// Describes one selection event. IsSelectedFromHierarchyPanel decides whether the pick is
	/// accepted under the current mode.
	/// </summary>
	public class SelectionUpdateInfo
	{
		public HierarchyTreeElement SelectedModel;
		public bool IsSelectedFromHierarchyPanel;
	}

	public class StackingSelectionViewModel : BindableObject
	{
		[Inject] private StackToolMediator _stackToolsMediator; 
		[Inject] private StackToolSynchronisation _stackToolSynchronisation;

		private StackingTool _stackingTool => _stackToolsMediator.StackingTool;
		private StackingSelectionModel _selectionModel => _stackingTool.SelectionDataModel;
		private StackingPanelViewModel _stackingPanelViewModel => _stackToolsMediator.StackingPanelViewModel;

		/// <summary>
		/// A value of 1 means the base element and 2 means the stacked element, the same encoding
		/// MultiUserUpdateSelection receives.
		/// </summary>
		public int CurrentSelectedIndex => _currentSelectedIndex;

		private int _currentSelectedIndex = 1;

		private ICommand _selectBaseObjectCommand;
		private ICommand _selectStackedObjectCommand;

		/// <summary>
		/// Holds the selected mode as an integer index, cast to and from StackSelectionType.
		/// </summary>
		private AresCommandConfig _stackSelectionCommandConfig;
		private IAresCommand _stackSelectionCommand;

		private string _baseObjectNameTxt = "";
		private string _stackedObjectNameTxt = "";

		/// <summary>
		/// These must be bound before the select commands run, because those commands dereference
		/// them without null checks.
		/// </summary>
		private LocalizeStringEvent _baseObjectButtonNameTxt;
		private LocalizeStringEvent _stackedObjectButtonNameTxt;

		/// <summary>
		/// Together these hold the armed button and its original string reference, which
		/// ResetSelectingButtonText puts back.
		/// </summary>
		private LocalizedString _currentSelectedLocalizedString;
		private LocalizeStringEvent _currentSelectedLocalizedStringEvent;

		/// <summary>
		/// The element that the next accepted selection is written into.
		/// </summary>
		private StackingElement _activeElement;
		/// <summary>
		/// True while a pick is armed, so the next press of either select button cancels it.
		/// </summary>
		private bool _isSelectingObjectPressed = false;
		/// <summary>
		/// Records that this view model switched interaction to Wide, so DisableSelection undoes it
		/// even if the mode changed meanwhile.
		/// </summary>
		private bool _isWideSelectionEnabled = false;

		public ICommand SelectBaseObjectCommand
		{
			get => _selectBaseObjectCommand;
			set => SetProperty(ref _selectBaseObjectCommand, value);
		}

		public ICommand SelectStackedObjectCommand
		{
			get => _selectStackedObjectCommand;
			set => SetProperty(ref _selectStackedObjectCommand, value);
		}

		public IAresCommand StackSelectionCommand
		{
			get => _stackSelectionCommand;
			set => SetProperty(ref _stackSelectionCommand, value);
		}

		public string BaseObjectNameTxt
		{
			get => _baseObjectNameTxt;
			set => SetProperty(ref _baseObjectNameTxt, value);
		}
		public string StackedObjectNameTxt
		{
			get => _stackedObjectNameTxt;
			set => SetProperty(ref _stackedObjectNameTxt, value);
		}

		public LocalizeStringEvent BaseObjectButtonNameTxt
		{
			get => _baseObjectButtonNameTxt;
			set => SetProperty(ref _baseObjectButtonNameTxt, value);
		}
		public LocalizeStringEvent StackedObjectButtonNameTxt
		{
			get => _stackedObjectButtonNameTxt;
			set => SetProperty(ref _stackedObjectButtonNameTxt, value);
		}
		
		public void Initialize()
		{
			InitializeCommands();

			// Must be called once before use; Destroy removes this subscription.
			_selectionModel.PropertyChanged += SelectionModel_PropertyChanged;
		}

		private void InitializeCommands()
		{
			_selectBaseObjectCommand = new DelegateCommand(Command_SelectBaseObject);
			_selectStackedObjectCommand = new DelegateCommand(Command_SelectStackedObject);
			_stackSelectionCommandConfig = new AresCommandConfig(Command_UpdateSelectionMode);
			_stackSelectionCommand = new AresDelegateCommand(_stackSelectionCommandConfig);
		}

		private void SelectionModel_PropertyChanged(object sender, string propertyName)
		{
			// Name changes flow into the bound texts. A mode change syncs the toggle index and
			// cancels any pending pick.
			if(propertyName == nameof(_selectionModel.BaseElementName))
			{
				BaseObjectNameTxt = _selectionModel.BaseElementName;
			}
			else if(propertyName == nameof(_selectionModel.StackedElementName))
			{
				StackedObjectNameTxt = _selectionModel.StackedElementName;
			}
			else if(propertyName == nameof(_selectionModel.SelectionModeType))
			{
				_stackSelectionCommandConfig.CurrentIndex = (int)_selectionModel.SelectionModeType;
				DisableSelection();
			}
		}


		private bool Command_CanExecute_SelectBaseObject()
		{
			return _stackingTool.BaseElement.Model == null;
		}

		private void Command_SelectBaseObject()
		{
			//Cancel the Selection if the button is pressed again	
			if (_isSelectingObjectPressed)
			{
				ResetSelectingButtonText();
				DisableSelection();
				return;
			}

			// Clears any earlier pick state before arming this button.
			DisableSelection();

			// Saves the button's current text reference before replacing it with the cancel text,
			// so cancelling can restore it.
			_currentSelectedLocalizedStringEvent = _baseObjectButtonNameTxt;
			_currentSelectedLocalizedString = _baseObjectButtonNameTxt.StringReference;
			_currentSelectedLocalizedStringEvent.StringReference = _stackToolsMediator.CancelSelectionNotificationText;

			//Update the remaining buttons - RefreshString is necessary to set the reset source which was changed earlier
			_stackedObjectButtonNameTxt.RefreshString();

			_isSelectingObjectPressed = true;
			_activeElement = _stackingTool.BaseElement;
			_currentSelectedIndex = 1;

			// While armed, selection events reach UpdateSelection through the mediator; Destroy
			// deregisters both.
			_stackToolsMediator.RegisterSelectionUpdates();
			_stackToolsMediator.RegisterSelectionDelete();

			var notification = GetLocalizedUserPromptMessage();
			// The name field shows the prompt until the pick ends, when UpdateObjectNames
			// overwrites it.
			BaseObjectNameTxt = notification;

			EnableObjectSelection();
		}

		private bool Command_CanExecute_SelectStackedObject()
		{
			return _stackingTool.BaseElement.Model != null && _stackingTool.StackedElement.Model == null;
		}

		private void Command_SelectStackedObject()
		{
			//Cancel the selection if the button is pressed again
			if (_isSelectingObjectPressed)
			{
				ResetSelectingButtonText();
				DisableSelection();
				return;
			}

			DisableSelection();

			// Mirrors the base branch for the stacked element, with index 2.
			_currentSelectedLocalizedStringEvent = _stackedObjectButtonNameTxt;
			_currentSelectedLocalizedString = _stackedObjectButtonNameTxt.StringReference;
			_currentSelectedLocalizedStringEvent.StringReference = _stackToolsMediator.CancelSelectionNotificationText;
			
			// Refreshes the stacked button, which now holds the cancel text.
			_stackedObjectButtonNameTxt.RefreshString();

			_isSelectingObjectPressed = true;
			_activeElement = _stackingTool.StackedElement;
			_currentSelectedIndex = 2;

			_stackToolsMediator.RegisterSelectionUpdates();
			_stackToolsMediator.RegisterSelectionDelete();

			var notification = GetLocalizedUserPromptMessage();
			StackedObjectNameTxt = notification;

			EnableObjectSelection();
		}

		private void Command_UpdateSelectionMode(AresCommandConfig buttonConfig)
		{
			// The RPC goes out on every invocation, but the tool gets a new selection mode object
			// only when the mode actually differs.
			StackSelectionType selectionMode = (StackSelectionType)_stackSelectionCommandConfig.CurrentIndex;
			_stackToolSynchronisation.RPC_SendSelectionMode(_stackSelectionCommandConfig.CurrentIndex);

			if (_selectionModel.SelectionModeType != selectionMode)
			{
				BaseStackSelectionMode stackSelectionMode = BaseStackSelectionMode.CreateSelectionMode(selectionMode);
				_stackingTool.UpdateSelectionMode(stackSelectionMode);
			}
		}

		public void MultiUserUpdateSelection(int selectedModelId, SelectionUpdateInfo updateInfo)
		{
			// Any id other than 1 targets the stacked element.
			if (selectedModelId == 1)			
				_activeElement = _stackingTool.BaseElement;			
			else			
				_activeElement = _stackingTool.StackedElement;
			
			// Remote picks skip the armed-button checks and go straight to validation.
			UpdateSelection(updateInfo);
		}

		public void UpdateSelection(SelectionUpdateInfo updateInfo)
		{
			// Stored before the null check, so a null selection also clears the tool's selected
			// model.
			_stackingTool.SelectedModel = updateInfo.SelectedModel;
			
			//Only for Multi User
			if (_stackingTool.SelectedModel == null)
			{
				_stackToolsMediator.DeselectAllSelections();
				return;
			}

			// Only elements of type Model can be stacked.
			if (updateInfo.SelectedModel.HierarchyTreeElementType != HierarchyTreeElementType.Model)
			{
				DisableSelection();
				_stackToolsMediator.NotifyModelsSelectionNotSupportedWarning();
				return;
			}
			
			// Example: in PointAndCommit only scene picks are accepted, and in Hierarchy only
			// hierarchy-panel picks are. Any other mode leaves the element unchanged.
			if (_selectionModel.SelectionMode.Mode == StackSelectionType.PointAndCommit)			
				UpdatePointAndCommit(updateInfo);			
			else if(_selectionModel.SelectionMode.Mode == StackSelectionType.Hierarchy)			
				UpdateHierarchy(updateInfo);			
		}

		private void UpdateHierarchy(SelectionUpdateInfo updateInfo)
		{
			if (updateInfo.IsSelectedFromHierarchyPanel)			
				UpdateNewSelection();			
			else
			{
				DisableSelection();
				_stackToolsMediator.NotifyMissingHierarchySelected();
			}
		}

		private void UpdatePointAndCommit(SelectionUpdateInfo updateInfo)
		{
			if (updateInfo.IsSelectedFromHierarchyPanel)
			{
				DisableSelection();
				_stackToolsMediator.NotifyMissingPointAndCommitSelected();
			}
			else			
				UpdateNewSelection();			 			
		}

		private void ResetSelectingButtonText()
		{
			// Stays null until a select button has been pressed.
			if (_currentSelectedLocalizedStringEvent == null)
				return;

			_currentSelectedLocalizedStringEvent.StringReference = _currentSelectedLocalizedString;
			_currentSelectedLocalizedStringEvent.RefreshString();
		}

		private void UpdateNewSelection()
		{
			// _activeElement must already be set, either by a select command or by
			// MultiUserUpdateSelection.
			StackingElement element = _activeElement;

			HierarchyTreeElement selectedModel = _stackingTool.SelectedModel;
			BoundingBoxControl currentBoundingBox = element.BoundingBox;

			HierarchyTreeElement baseObject = _stackingTool.BaseElement.Model;
			HierarchyTreeElement stackedObject = _stackingTool.StackedElement.Model;			

			// Compares against both elements, including the one being replaced. Picking an object
			// already in use therefore ends the pick with a duplicate notice.
			if (selectedModel != null)
			{
				bool idSelectedModelIsBase = false;
				bool isSelectedModelIsStacked = false;

				if (baseObject != null)				
					idSelectedModelIsBase = baseObject.Equals(selectedModel);

				if (stackedObject != null)
					isSelectedModelIsStacked = stackedObject.Equals(selectedModel);

				if (idSelectedModelIsBase || isSelectedModelIsStacked)
				{
					_stackToolsMediator.NotifyDuplicateSelection();
					DisableSelection();
					return;
				}
			}

			// The old box stops updating this element before the element gets a new model.
			if (currentBoundingBox != null)
				currentBoundingBox.Unsubscribe(element);

			element.Model = _stackingTool.SelectedModel;
			selectedModel = element.Model;

			Transform model = selectedModel.ModelNode;

			// Reuses a BoundingBoxControl already on the model, or adds one.
			element.BoundingBox = AddBoundingBox(element, model);

			BoundingBoxControl boundingBox = element.BoundingBox;
			boundingBox.ModelName = model.name;

			var isBoundingBoxVisible = _stackingTool.DataModel.IsBoundingBoxVisible;

			var modelId = selectedModel.GetImportIdFromTop();
			boundingBox.Initialize(_stackToolsMediator.BoxConfiguration);
			boundingBox.Subscriber(element);
			// New boxes follow the panel's current visibility.
			boundingBox.IsVisible = isBoundingBoxVisible;

			// The pick ends before the names are stored. DisableSelection refreshes the texts from
			// the tool's BaseBox and StackedBox, and then the name is written into the selection
			// model for whichever element was filled.
			DisableSelection();

			//Update Name
			if (element == _stackingTool.BaseElement)			
				_selectionModel.BaseElementName = boundingBox.ModelName;			
			else			
				_selectionModel.StackedElementName = boundingBox.ModelName;
			
			//Notify change
			_stackingTool.NewObjectSelected();
		}

		/// <summary>
		/// An element without a box shows an empty name.
		/// </summary>
		public void UpdateObjectNames()
		{
			//Update Base Element Name
			BaseObjectNameTxt = (_stackingTool.BaseBox != null) ? _stackingTool.BaseBox.ModelName : "";

			//Update Stacked Element Name
			StackedObjectNameTxt = (_stackingTool.StackedBox != null) ? _stackingTool.StackedBox.ModelName : "";
		}

		private string GetLocalizedUserPromptMessage()
		{
			return _stackToolsMediator.SelectObjectNotificationText.GetLocalizedString();
		}

		/// <summary>
		/// Ends a pick or cancels one. It restores the button text, drops the pending flag, resets
		/// interaction in PointAndCommit or after a PointAndCommit pick, clears selections and
		/// refreshes the names.
		/// </summary>
		public void DisableSelection()
		{
			ResetSelectingButtonText();

			_isSelectingObjectPressed = false;

			StackSelectionType mode = _selectionModel.SelectionMode.Mode;

			// Example: if the mode moved from PointAndCommit to Hierarchy while a pick was armed,
			// the flag is still true, so interaction is still reset to None.
			if (mode == StackSelectionType.PointAndCommit || _isWideSelectionEnabled)
				_stackToolsMediator.UpdateInteractionState(SelectionModes.None);
			_isWideSelectionEnabled = false;
			
			_stackToolsMediator.DeselectAllSelections();
			UpdateObjectNames();
		}

		private void EnableObjectSelection()
		{
			StackSelectionType mode = _selectionModel.SelectionMode.Mode;
			// Only PointAndCommit needs Wide scene interaction; Hierarchy picks come from the
			// panel.
			_isWideSelectionEnabled = mode == StackSelectionType.PointAndCommit;

			if (_isWideSelectionEnabled)
				_stackToolsMediator.UpdateInteractionState(SelectionModes.Wide);			
		}

		public BoundingBoxControl AddBoundingBox(StackingElement selectedElement, Transform model)
		{
			// Looking the component up first keeps each model at one BoundingBoxControl across
			// repeated picks.
			var existingBoundingBoxControl = model.gameObject.GetComponent<BoundingBoxControl>();

			if (existingBoundingBoxControl == null)
				existingBoundingBoxControl = model.gameObject.AddComponent<BoundingBoxControl>();

			return existingBoundingBoxControl;
		}

		/// <summary>
		/// Undoes Initialize's subscription and the mediator registrations made when a pick is
		/// armed.
		/// </summary>
		public void Destroy()
		{
			_selectionModel.PropertyChanged -= SelectionModel_PropertyChanged;
			_stackToolsMediator.DeregisterSelectionUpdates();
			_stackToolsMediator.DeregisterSelectionDelete();
		}
	}
}
