/*
 * Panel mediator that connects the comparing tool to the rest of the application. Initialize gets
 * the selection service, subscribes to model deletion, tree changes and realignment, initialises
 * ComparingTool and then the view models. Selection events become selection-view-model updates
 * plus an RPC. Deletions go to ComparingTool.DeleteModel followed by a reset broadcast, and
 * realignment rebuilds the comparison. It also owns the shared ComparingModel, the factory used by
 * SpawnWidget, the box configuration, the A/B materials and the warning notifications. Flags guard
 * the selection and delete subscriptions, so repeated register or deregister calls do not
 * double-subscribe.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.AppWorldManager;
using CalriNia.ARES.Systems.Hierarchy;
using CalriNia.ARES.Systems.Notifications;
using CalriNia.ARES.Systems.ObjectInteraction.Manipulation;
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using CalriNia.ARES.Systems.ObjectInteraction.StackTool;
using CalriNia.ARES.Systems.SceneManagement;
using CalriNia.ARES.Systems.Tools.BoundingBoxWidget;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.Services.HierarchyService;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Localization;
using Zenject;

namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
	public class ComparingToolMediator : BasePanelMediator
	{
		[SerializeField] private SelectionPanelMediator _selectionPanel = default;
		[SerializeField] private ObjectInteractionStateHandler _interactionStateHandler = default;
		[SerializeField] private ManipulationPanelMediator _manipulationPanelMediator = default;
		[SerializeField] private SceneViewManager _sceneViewManager = default;
		[SerializeField] private ComparingBoundBox _widgetPrefab = default;
		[SerializeField] private Visualization.ObjectVisualizer _objectVisualizer = default;
		[SerializeField] private ARESCancelConfirmationNotificationContainer _missingSelectionWarning = default;
		[SerializeField] private ARESCancelConfirmationNotificationContainer _useHierarachyToSelectWarning = default;
		[SerializeField] private ARESCancelConfirmationNotificationContainer _selectedSameObjectTwiceWarning = default;
		[SerializeField] private ARESCancelConfirmationNotificationContainer _usePointAndCommitToSelectWarning = default;
		[SerializeField] private ARESCancelConfirmationNotificationContainer _modelsDifferentPositionWarning = default;
		[SerializeField] private ARESCancelConfirmationNotificationContainer _modelsSelectionNotSupportedWarning = default;
		[SerializeField] private RealignmentMediator _realignmentMediator = default;

		public GameObject GuiPrefab;
		private ICalriNiaSelectionService _selectionService;
		/// <summary>
		/// These flags track whether the selection-change and delete handlers are currently
		/// attached.
		/// </summary>
		private bool _isSelectionChangedRegistered = false;
		private bool _isDeleteRegistered = false;

		[Inject] [Header("Bound Box Configuration")]
		private ComparingSelectionViewModel _selectionViewModel;
		[Inject] public ComparingTool ComparingTool;
		[Inject] private SignalBus _signalBus;
		[Inject] private ComparingViewModel _comparingViewModel;
		[Inject] private readonly ComparingBoundBox.Factory _comparingBoxFactory;
		[Inject] private ComparingToolSynchronisation _comparingToolSynchronisation;

		[SerializeField] public LocalizedString SelectObjectNotificationText;
		[SerializeField] public LocalizedString CancelSelectionNotificationText;

		/// <summary>
		/// This is the same instance that ComparingTool reads through its DataModel property.
		/// </summary>
		[Inject] private ComparingModel _dataModel;
		public ComparingModel DataModel { get => _dataModel; }

		public BoundingBoxConfiguration BoxConfiguration;

		[Header("A To B Mode")]
		public Material AModeMaterial;
		public Material BModeMaterial;

		private Transform AppWorldTransform => CalnoDex.AppWorldService.AppWorldTransform;

		private ICalriNiaNotificationService _notificationService => CalnoDex.NotificationService;

		/// <summary>
		/// _selectionService must be set here before RegisterSelectionUpdates can attach.
		/// ComparingTool.Init runs before the view models are initialised.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			_selectionService = CalnoDex.GetService<ICalriNiaSelectionService>();
			RegisterSelectionDelete();
			_objectVisualizer.OnTreeOnPropertiesChanged += ObjectVisualizer_OnTreeOnPropertiesChanged;
			ComparingTool.Init();
			InitializeViewModels();
			_realignmentMediator.OnReAlignedDone += ImageTrackingHandler_OnReAlignedDone;
		}

		private void ImageTrackingHandler_OnReAlignedDone(Transform obj)
		{
			if (ComparingTool == null)
			{
				return;
			}
			ComparingTool.UpdatePositionAfterRealignment();
		}

		private void ObjectVisualizer_OnTreeOnPropertiesChanged(HierarchyTree sender)
		{
			if (ComparingTool != null)
			{
				ComparingTool.OnTreeOnPropertiesChanged(sender);
			}
		}

		public void ResetUi()
		{
			DeselectAllSelections();
			_selectionViewModel.UpdateObjectNames();
		}

		private void RemoveViewModels()
		{
			Peppermint.DataBinding.BindingManager.Instance.RemoveSource(_comparingViewModel);
			Peppermint.DataBinding.BindingManager.Instance.RemoveSource(_selectionViewModel);
			_comparingViewModel.Destroy();
		}

		private void InitializeViewModels()
		{
			_comparingViewModel.Initialize();
			_selectionViewModel.Initialize();

			// Only the selection view model is added as a binding source here.
			Peppermint.DataBinding.BindingManager.Instance.AddSource(_selectionViewModel);
		}

		private void SceneViewManager_ModelDeleted(SceneFileInfo model)
		{
			// ImportID is converted to a string so it can be compared with the element ids in
			// DeleteModel.
			string modelId = model.LocalModelData.ImportID.ToString();

			ComparingTool.DeleteModel(modelId);
			_comparingToolSynchronisation.RPC_SentResetOptions();
		}

		/// <summary>
		/// Resets the local tool first, then tells other users to reset.
		/// </summary>
		public void RemoveAll()
		{
			ComparingTool.ResetOption();
			_comparingToolSynchronisation.RPC_SentResetOptions();
		}

		private void OnPanelOpened(bool isOpen)
		{
			var eventArgumentSignal = new ComparingPanelOpenedSignal(isOpen);
			_signalBus.Fire(eventArgumentSignal);
		}

		/// <summary>
		/// Fires the panel-opened signal, switches interaction to the compare-tool selection mode
		/// and shows the widget with its stored visibility before the base panel opens.
		/// </summary>
		public override void OpenGUI()
		{
			OnPanelOpened(true);
			var state = InteractionState.SelectionTabSelected;
			UndoRedoMediator.IgnoreNextUserAction();
			_interactionStateHandler.UpdateSelectionMode(SelectionModes.CompareTool, state);
			ComparingTool.ShowClippingBound();
			base.OpenGUI();
		}

		public override void CloseGUI()
		{
			OnPanelOpened(false);
			ComparingTool.HideClippingBound();
			base.CloseGUI();
		}

		/// <summary>
		/// The handler detaches itself first, so it handles one selection event and then stays off
		/// until RegisterSelectionUpdates is called again. A null or empty selection disables
		/// selection and deselects everything. Otherwise Single() requires exactly one selected
		/// element. Its tree's first root is sent with it over RPC, together with whether the
		/// sender was the hierarchy list handler.
		/// </summary>
		private void SelectionService_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Disable Listeners
			DeregisterSelectionUpdates();
			// Unselect allElement
			if (e == null || e.After.Count <= 0)
			{
				_selectionViewModel.DisableSelection();
				DeselectAllSelections();
				return;
			}

			var elements = new HashSet<HierarchyTreeElement>(ElementSelectedProperty.AllSelectedElements);

			var singleElement = elements.Single();
			var root = singleElement.HierarchyTree.Roots[0];
			GameObject rootObject = root.ModelNode.gameObject;
			SelectionUpdateInfo selectionUpdateInfo = new SelectionUpdateInfo()
			{
				IsSelectedFromHierarchyPanel = sender is SpaceManagerListActionsHandler,
				SelectedModel = singleElement
			};
			_selectionViewModel.UpdateSelection(selectionUpdateInfo);

			_comparingToolSynchronisation.RPC_SendSelectionModel(_selectionViewModel.CurrentSelectedIndex, singleElement.ModelNode.gameObject, rootObject, selectionUpdateInfo.IsSelectedFromHierarchyPanel);
		}

		public void UpdateInteractionState(SelectionModes newMode)
		{
			UndoRedoMediator.IgnoreNextUserAction();
			_interactionStateHandler.ChangeToSelectionMode(newMode);
		}

		public void DeselectAllSelections()
		{
			if (_selectionPanel != null)
				_selectionPanel.DeselectAll();
		}

		/// <summary>
		/// This method and the Notify methods below each show one preconfigured warning container
		/// through the notification service.
		/// </summary>
		public void ModelsDifferentPosition()
		{
			_notificationService.CreateNotification(_modelsDifferentPositionWarning);
		}

		public void NotifyDuplicateSelection()
		{
			_notificationService.CreateNotification(_selectedSameObjectTwiceWarning);
		}

		public void NotifyModelsSelectionNotSupportedWarning()
		{
			_notificationService.CreateNotification(_modelsSelectionNotSupportedWarning);
		}

		public void NotifyMissingSelectionWarning()
		{
			_notificationService.CreateNotification(_missingSelectionWarning);
		}

		public void NotifyMissingPointAndCommitSelected()
		{
			_notificationService.CreateNotification(_usePointAndCommitToSelectWarning);
		}

		public void NotifyMissingHierarchySelected()
		{
			_notificationService.CreateNotification(_useHierarachyToSelectWarning);
		}

		/// <summary>
		/// The widget is parented before the local values are set, so position, scale and zero
		/// rotation are read in sentParent's space. ComparingTool passes the base model node.
		/// </summary>
		public ComparingBoundBox SpawnWidget(Vector3 position, Vector3 scale, Transform sentParent)
		{
			ComparingBoundBox widgetInstance = _comparingBoxFactory.Create();
			Transform widgetTransform = widgetInstance.transform;

			widgetTransform.SetParent(sentParent);
			widgetTransform.localPosition = position;
			widgetTransform.localScale = scale;
			widgetTransform.localEulerAngles = Vector3.zero;
			return widgetInstance;
		}

		public void RegisterSelectionDelete()
		{
			if (!_isDeleteRegistered)
			{
				_isDeleteRegistered = true;
				_sceneViewManager.DeletingModelStarted += SceneViewManager_ModelDeleted;
			}
		}

		public void DeregisterSelectionDelete()
		{
			if (_isDeleteRegistered)
			{
				_isDeleteRegistered = false;
				_sceneViewManager.DeletingModelStarted -= SceneViewManager_ModelDeleted;
			}
		}

		public void RegisterSelectionUpdates()
		{
			if (!_isSelectionChangedRegistered)
			{
				_isSelectionChangedRegistered = true;
				_selectionService.SelectionChangedEvent += SelectionService_SelectionChanged;
			}
		}

		public void DeregisterSelectionUpdates()
		{
			if (_isSelectionChangedRegistered)
			{
				_isSelectionChangedRegistered = false;
				_selectionService.SelectionChangedEvent -= SelectionService_SelectionChanged;
			}
		}

		/// <summary>
		/// DeletingModelStarted is removed directly rather than through DeregisterSelectionDelete;
		/// removing a handler that is not attached has no effect on a C# event.
		/// </summary>
		protected override void OnDestroy()
		{
			_realignmentMediator.OnReAlignedDone -= ImageTrackingHandler_OnReAlignedDone;
			_sceneViewManager.DeletingModelStarted -= SceneViewManager_ModelDeleted;
			DeregisterSelectionUpdates();
			RemoveViewModels();
		}
	}
}
