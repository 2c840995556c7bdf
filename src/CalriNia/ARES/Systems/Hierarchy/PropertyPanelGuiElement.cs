/*
 * Drives the property panel for the hierarchy element selected last: its name, the lock, pin,
 * X-ray, flexible, tracking and mesh collision toggles, and the matching tabs. Open shows the
 * panel and wires the tab header, button listeners and service events. Close and OnDestroy undo
 * that wiring. Selection changes and remote property updates for the shown property types re-read
 * the element and call UpdateGui, which sets each toggle from the element's properties. Toggle
 * handlers write back to the element or to the mediators, and the flexible parts manager's state
 * events keep the flexible toggle current.
 */
using System.Linq;
using CalriNia.ARES.Runtime.GlobalGUI.GUIElements;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.UI;
using CalriNia.ARES.Runtime.Systems.FlexibleParts.Scripts;
using CalriNia.ARES.Systems.HandToolVisualizer;
using CalriNia.ARES.Systems.Tools.HandCapture;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;
using CalriNia.VeldeLin.Definitions.PlatformProvider;
using CalriNia.VeldeLin.Definitions.UserInterface;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Services;
using CalriNia.Services.HierarchyService;
using CalriNia.Services.MultiUser;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using Zenject;
using Debug = UnityEngine.Debug;

namespace CalriNia.ARES.Systems.Hierarchy
{
	/// <summary>
	/// This class extends <see cref="CalriNiaGUIElement"/> to open the ARES Property Panel in Main Menu.
	/// </summary>
	public class PropertyPanelGuiElement : CalriNiaGUIElement
	{
		/// <summary>
		/// The integer values are passed to _tabHeaderHandler as tab indices, so they must match
		/// the order of the tabs in the header.
		/// </summary>
		private enum PropertyTab
		{
			XRay = 0,
			ElasticParts = 1,
			ModelTracking = 2,
			CollisionDetection = 3
		}

		/// <summary>
		/// Reference of Lock Button
		/// </summary>
		[SerializeField]
		private CalriNiaAction _lockToggleButton;

		/// <summary>
		/// Reference of Pin Button
		/// </summary>
		[SerializeField]
		private CalriNiaAction _pinToggleButton;

		/// <summary>
		/// Reference of Xray Button
		/// </summary>
		[SerializeField]
		private CalriNiaAction _xRayToggleButton;

		/// <summary>
		/// Reference of Flexible Button
		/// </summary>
		[SerializeField]
		private CalriNiaAction _flexibleToggleButton;

		/// <summary>
		/// Reference of Tracking button
		/// </summary>
		[SerializeField]
		private CalriNiaAction _trackingToggleButton;

		/// <summary>
		/// Reference of Mesh Collision Toggle button
		/// </summary>
		[SerializeField]
		private CalriNiaAction _meshCollisionToggleButton;
		
		/// <summary>
		/// Reference of the transform name of the ARES object
		/// </summary>
		[SerializeField]
		private TextMeshProUGUI _objectName;

		/// <summary>
		/// Reference of PropertyPanel that can be detached
		/// </summary>
		[SerializeField]
		private DetachablePanel _detachablePanel;

		/// <summary>
		/// Reference of <see cref="TabHeaderHandler"/> Prefabs
		/// </summary>
		[SerializeField]
		private TabHeaderHandler _tabHeaderHandler;

		[SerializeField]
		private GameObject _basePanelGui;

		/// <summary>
		/// Visualization panel gui,which configs the parameter of xray visualization
		/// </summary>
		[SerializeField]
		private VisualizationPanel _visualizationPanel;

		/// <summary>
		/// Flexible parts panel gui, which configs the parameter of the flexible parts creations
		/// </summary>
		[SerializeField]
		private FlexiblePartsGuiPanel _flexiblePartsPanel;

		[Inject]
		private FlexiblePartsManager _flexiblePartsManager;

		/// <summary>
		/// Shown in the header when nothing is selected.
		/// </summary>
		private const string NO_SELECTED_OBJECT = "No object is selected";

		/// <summary>
		/// The element being edited, set to the last entry of
		/// ElementSelectedProperty.AllSelectedElements. It is null when nothing is selected, and
		/// every toggle handler checks for that.
		/// </summary>
		private HierarchyTreeElement _currentTreeElement;

		[Inject]
		private SpaceManagerMediator _spaceManagerMediator;

		[Inject]
		private MeshCollisionVisualMediator _meshCollisionVisualMediator;

		[SerializeField]
		private InteractableEnabler _trackingUiInteractableEnabler;

		[SerializeField]
		private GameObject _trackingWarningPanel;

		private ICalriNiaPlatformProvider _platformProvider;

		/// <summary>
		/// provide the access of visualization panel
		/// </summary>
		public VisualizationPanel VisualizationPanel => _visualizationPanel;
		public HierarchyTreeElement CurrentTreeElement => _currentTreeElement;
		/// <summary>
		/// This is read through the mediator on each access, so it returns whatever lock manager
		/// the mediator holds at that moment.
		/// </summary>
		private LockElementManager _lockElementManager => _spaceManagerMediator.LockElementManager;

		private void Start()
		{
			// The panel starts hidden, and nothing is wired until Open is called.
			SetActivePanelGui(false);
			_platformProvider = CalnoDex.GetService<ICalriNiaPlatformProvider>();
		}

		private void Initialize()
		{
			// The tab header is initialised before UpdateGui runs, because the update enables tabs
			// and selects them.
			_tabHeaderHandler.Initialize();

			SetButtonActions();
			RegisterEvents();
			InitPropertyElement();
		}

		/// <summary>
		/// Each call adds the handlers again. Open is meant to be paired with Close, and a second
		/// Open without a Close leaves every handler subscribed twice.
		/// </summary>
		private void RegisterEvents()
		{
			_detachablePanel.CloseButtonClicked += DetachablePanel_CloseButtonClicked;
			_spaceManagerMediator.SelectionService.SelectionChangedEvent += SelectionService_SelectionChangedEvent;
			_spaceManagerMediator.HierarchySynchronizationMediator.RemoteHierarchyElementPropertyUpdateApplied += HierarchySyncMediator_RemotePropertyUpdateApplied;
			_flexiblePartsManager.GenerationStateUpdated += FlexibleManager_OnFlexiblePartGenerationStateUpdated;
		}

		private void DeregisterEvents()
		{
			_detachablePanel.CloseButtonClicked -= DetachablePanel_CloseButtonClicked;
			_spaceManagerMediator.SelectionService.SelectionChangedEvent -= SelectionService_SelectionChangedEvent;
			_spaceManagerMediator.HierarchySynchronizationMediator.RemoteHierarchyElementPropertyUpdateApplied -= HierarchySyncMediator_RemotePropertyUpdateApplied;
			_flexiblePartsManager.GenerationStateUpdated -= FlexibleManager_OnFlexiblePartGenerationStateUpdated;
		}

		private void HierarchySyncMediator_RemotePropertyUpdateApplied(System.Type changedPropertyType, bool logsUserAction)
		{
			// Only the six property types this panel shows trigger a refresh. The list items are
			// refreshed first, and then the panel re-reads the current element.
			if (changedPropertyType == typeof(ElementLockProperty) ||
				changedPropertyType == typeof(ElementPinProperty) ||
				changedPropertyType == typeof(ElementXRayProperty) ||
				changedPropertyType == typeof(ElementFlexibleProperty) ||
				changedPropertyType == typeof(ElementMeshCollisionProperty) ||
				changedPropertyType == typeof(ElementTrackingProperty))
			{
				_spaceManagerMediator.UpdateListItemsProperties();
				UpdateGui();
			}
		}

		public override void OnDestroy()
		{
			DeregisterEvents();
			RemoveButtonActions();
		}

		private void SelectionService_SelectionChangedEvent(object sender, SelectionChangedEventArgs args)
		{
			InitPropertyElement();
		}

		private void DetachablePanel_CloseButtonClicked()
		{
			Close();
		}
		private void SetButtonActions()
		{
			_lockToggleButton.AddToggleListener(OnLockButtonToggled);
			_pinToggleButton.AddToggleListener(OnPinButtonToggled);
			_xRayToggleButton.AddToggleListener(OnXrayButtonToggled);
			_trackingToggleButton.AddToggleListener(OnTrackingButtonToggle);
			_meshCollisionToggleButton.AddToggleListener(OnMeshCollisionToggle);
		}

		private void RemoveButtonActions()
		{
			_lockToggleButton.RemoveAllListeners();
			_pinToggleButton.RemoveAllListeners();
			_xRayToggleButton.RemoveAllListeners();
			_trackingToggleButton.RemoveAllListeners();
			_meshCollisionToggleButton.RemoveAllListeners();		}

		private void OnMeshCollisionToggle(bool isToggle)
		{
			// Without a selected element the toggle is ignored and an error is logged.
			if (_currentTreeElement == null)
			{
				Debug.LogError("Could not find hierarchy tree element");
				return;
			}

			// The mediator applies the visual first. The element's property is then stored, and
			// the collision tab is selected or deselected to match.
			_meshCollisionVisualMediator.SetMeshCollisionOnHierarchyTreeElement(isToggle, _currentTreeElement);
			_currentTreeElement.GetProperty<ElementMeshCollisionProperty>().Value = isToggle; 
			_tabHeaderHandler.SetTabSelectedOrDeselected((int)PropertyTab.CollisionDetection, isToggle);
		}

		private bool IsMeshCollisionComponentExist(GameObject modelNode)
		{
			return modelNode.GetComponent<MeshCollisionVisual>() != null;
		}

		private bool IsHandSnapshot(GameObject modelNode)
		{
			return modelNode.GetComponent<HandSnapshot>() != null;
		}

		private void OnLockButtonToggled(bool isToggle)
		{
			if (_currentTreeElement == null)
			{
				Debug.LogError("Could not find hierarchy tree element");
				return;
			}

			_lockElementManager.Gui_LockUnlock(_currentTreeElement, isToggle);
		}

		public void OnPinButtonToggled(bool isToggle)
		{
			if (_currentTreeElement == null)
			{
				Debug.LogError("Could not find hierarchy tree element");
				return;
			}

			// The pin value is written to each element in AllChildren one by one.
			_currentTreeElement.AllChildren.ForEach(element =>
			{
				element.GetProperty<ElementPinProperty>().Value = isToggle;
			});
		}

		private void OnXrayButtonToggled(bool isToggle)
		{
			if (_currentTreeElement == null)
			{
				Debug.LogError("Could not find hierarchy tree element");
				return;
			}

			// X-ray writes no element property here. The tab state is set, and the change is
			// passed on to the visualization panel.
			_tabHeaderHandler.SetTabSelectedOrDeselected((int)PropertyTab.XRay, isToggle);
			_visualizationPanel.PropertyButtonToggled(isToggle);
		}

		private void OnTrackingButtonToggle(bool isToggle)
		{
			if (_currentTreeElement == null)
			{
				Debug.LogError("Could not find hierarchy tree element");
				return;
			}

			_tabHeaderHandler.SetTabSelectedOrDeselected((int)PropertyTab.ModelTracking, isToggle);
			_currentTreeElement.GetProperty<ElementTrackingProperty>().Value = isToggle;
		}

		private void SetActivePanelGui(bool isActive)
		{
			_basePanelGui.SetActive(isActive);
		}

		private void EnableGui(bool isEnable)
		{
			_lockToggleButton.SetEnable(isEnable);
			_pinToggleButton.SetEnable(isEnable);
			_xRayToggleButton.SetEnable(isEnable);
			_trackingToggleButton.SetEnable(isEnable);
			_meshCollisionToggleButton.SetEnable(isEnable);
			// The flexible toggle is always disabled, whatever isEnable is. Its state is only
			// shown through SetToggledState.
			_flexibleToggleButton.SetEnable(false);
			_tabHeaderHandler.EnableOrDisableAllTab(isEnable);
		}
		public void Open()
		{
			SetActivePanelGui(true);

			Initialize();
		}
		public void Close()
		{
			DeregisterEvents();
			RemoveButtonActions();
			// Close removes the same handlers and listeners that Open added, so the panel stops
			// reacting to selection and remote updates while it is hidden.
			SetActivePanelGui(false);
		}

		private void InitPropertyElement()
		{
			// With several elements selected, the last one is shown. With none selected, null is
			// stored and the panel shows the empty state.
			var selectedTreeElement = ElementSelectedProperty.AllSelectedElements.LastOrDefault();
			_currentTreeElement = selectedTreeElement;
			UpdateGui();
		}


		private void UpdateHeaderName()
		{
			if (_currentTreeElement == null)
			{
				_objectName.text = NO_SELECTED_OBJECT;
				return;
			}

			_objectName.text = _currentTreeElement.ModelNode.name;
		}

		public void UpdateGui()
		{
			// This early return matters because each Update*PropGui method below dereferences
			// _currentTreeElement.
			if (_currentTreeElement == null)
			{
				UpdateHeaderName();
				EnableGui(false);
				return;
			}

			// Everything is enabled first, and each property method then disables its own toggle
			// when the element lacks that property. Running these in the other order would
			// re-enable toggles for missing properties.
			EnableGui(true);
			UpdateHeaderName();
			UpdateXrayPropGui();
			UpdateLockPropGui();
			UpdatePinPropGui();
			UpdateFlexiblePropGui();
			UpdateMeshCollisionPropGui();
			UpdateTrackPropGui();
		}

		private void UpdateMeshCollisionPropGui()
		{
			// Root elements and hand snapshots never offer the mesh collision toggle, even when
			// the property exists.
			if (_currentTreeElement.IsRoot())
			{
				_meshCollisionToggleButton.SetEnabledState(false);
				return;
			}

			var modelNode = _currentTreeElement.ModelNode.gameObject;

			// Always disable the mesh collisions toggle button if the tree element point to SnapShot Hand
			if (IsHandSnapshot(modelNode))
			{
				_meshCollisionToggleButton.SetEnabledState(false);
				return;
			}

			// For any other element, the toggle is enabled only when the element has the property,
			// and its toggled state is then copied from the property value.
			var meshCollisionExist = _currentTreeElement.TryGetProperty(out ElementMeshCollisionProperty meshCollisionProperty);

			_meshCollisionToggleButton.SetEnable(meshCollisionExist);

			if (meshCollisionExist)
			{
				_meshCollisionToggleButton.InteractableComponent.IsToggled = meshCollisionProperty.Value;
			}
		}

		private void UpdateLockPropGui()
		{
			var lockExist = _currentTreeElement.TryGetProperty(out ElementLockProperty lockProperty);
			_lockToggleButton.SetEnable(lockExist);

			if (lockExist)
			{
				_lockToggleButton.InteractableComponent.IsToggled = lockProperty.Value;
			}
		}

		private void UpdatePinPropGui()
		{
			var pinExist = _currentTreeElement.TryGetProperty(out ElementPinProperty pinProperty);
			_pinToggleButton.SetEnable(pinExist);
			if (pinExist)
			{
				_pinToggleButton.InteractableComponent.IsToggled = pinProperty.Value;
			}
		}

		private void UpdateTrackPropGui()
		{
			ElementTrackingProperty elementTrackProperty = null;
			// The tracking toggle is enabled only when the element has a tracking property.
			var elementTrackPropertyExist = _currentTreeElement is { } && _currentTreeElement.TryGetProperty(out elementTrackProperty);
			_trackingToggleButton.SetEnable(elementTrackPropertyExist);

			// The warning panel is refreshed on every update, even when the element has no
			// tracking property.
			UpdateTrackingWarningUi();
			
			if (elementTrackPropertyExist)
			{
				_trackingToggleButton.InteractableComponent.IsToggled = elementTrackProperty.Value;
			}
		}

		private void UpdateTrackingWarningUi()
		{
			// This is skipped until Start has fetched the platform provider. Tracking counts as
			// available only on the two listed device models. On any other model the tracking
			// controls are disabled and the warning is shown.
			if (_platformProvider != null)
			{
				var deviceModel = _platformProvider.MixedRealityPlatform.ActiveXRDevice.XRDeviceModel;
				var isTrackingAvailable = deviceModel == DeviceModel.HoloLens_2 || deviceModel == DeviceModel.HL2B;
				_trackingUiInteractableEnabler.EnableInteractables(isTrackingAvailable);
				_trackingWarningPanel.SetActive(!isTrackingAvailable);
			}
		}

		private void UpdateXrayPropGui()
		{
			var xRayExist = _currentTreeElement.TryGetProperty(out ElementXRayProperty xrayProperty);
			_xRayToggleButton.SetEnable(xRayExist);

			// The visualization panel is enabled only when the X-ray property exists and its value
			// is true. A missing property or a false value disables it.
			if (xRayExist)
			{
				_xRayToggleButton.InteractableComponent.IsToggled = xrayProperty.Value;
				_visualizationPanel.EnableOrDisableGui(xrayProperty.Value);
			}
			else
			{
				_visualizationPanel.EnableOrDisableGui(false);
			}
		}

		private void UpdateFlexiblePropGui()
		{
			_flexibleToggleButton.SetEnable(false);
			var flexiblePropExist = _currentTreeElement.TryGetProperty(out ElementFlexibleProperty flexibleProperty);
			// Flexible parts need both a MeshFilter and a MeshRenderer on the model node. If
			// either is missing, or the property is absent, the panel is initialised with NONE.
			var minimumGenerationRequired = _currentTreeElement.ModelNode.TryGetComponent(out MeshFilter meshFilter) && _currentTreeElement.ModelNode.TryGetComponent(out MeshRenderer meshRenderer);
			if (flexiblePropExist && minimumGenerationRequired)
			{
				var generationState = flexibleProperty.Value;
				// The toggle shows as on only when generation is DONE. The manager is pointed at
				// this element so that its later state events can be matched against
				// _currentTreeElement.
				_flexibleToggleButton.SetToggledState(generationState == FlexiblePartGenerationState.DONE);
				_flexiblePartsManager.TargetObject = _currentTreeElement;
				_flexiblePartsPanel.Initialize(generationState, _currentTreeElement);
			}
			else
			{
				_flexiblePartsPanel.Initialize(FlexiblePartGenerationState.NONE, _currentTreeElement);
			}
		}

		private void FlexibleManager_OnFlexiblePartGenerationStateUpdated(
			FlexiblePartGenerationState generationState,
			bool? isSuccess,
			HierarchyTreeElement originalHierarchyTreeElement,
			GameObject generatedFlexibleObject)
		{
			// only update if the updated element is the current one
			if (originalHierarchyTreeElement != null && _currentTreeElement != null &&
			    originalHierarchyTreeElement == _currentTreeElement)
			{
				_flexibleToggleButton.SetToggledState(generationState == FlexiblePartGenerationState.DONE);
			}
		}
	}
}
