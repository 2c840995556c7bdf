/*
 * Drives the selection window. It instantiates the selection panel under the transform given
 * through PassContentBody and keeps one selection widget controller that matches the model's
 * current tool configuration. Most panel calls do nothing when no panel exists, so the widget part
 * can run without a window. UpdateGui refreshes the panel and then reconciles the widget. A new
 * tool configuration replaces the widget controller, while the same configuration only passes on
 * the current selection mode. The injected mediator supplies the model, the services and the input
 * handlers, so Inject must run before any member that reads it.
 */
using Zenject;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.InputService;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Physics;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using CalriNia.Services.HierarchyService;
using CalriNia.VeldeLin.Definitions;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.SelectionService;

namespace CalriNia.ARES.Systems.ObjectInteraction.Selection
{
    /// <summary>
    /// GUI controller for the Selection GUI.
    /// </summary>
    public class SelectionGuiController : BaseUiController, ICalriNiaSelectionGUIController
    {
        private Transform _selectionGuiParent;
        private SelectionPanel _selectionPanel;
        private BaseSelectionWidgetController _currentWidgetController = null;
        private BaseSelectionToolConfiguration _currentToolConfig = null;
        private SelectionGUIProfile _guiProfile = null;
        private SelectionGUIActions _selectionPanelActions = null;
        private SelectionPanelMediator _selectionPanelMediator;
        private DiContainer _diContainer;

        /// <summary>
        /// Current widget controller
        /// </summary>
        public BaseSelectionWidgetController CurrentSelectionWidgetController
        {
            get { return _currentWidgetController; }
        }

        /// <summary>
        /// Gets the selection GUI actions
        /// </summary>
        public SelectionGUIActions SelectionPanelActions
        {
            get { return _selectionPanelActions; }
        }

        /// <summary>
        /// Gets SelectionGuiModel
        /// </summary>
        public SelectionModel CurrentSelectionModel
        {
            get { return _selectionPanelMediator.SelectionGuiModel; }
        }

        /// <summary>
        /// Zenject calls this after construction. CurrentSelectionModel, SelectionServiceConfig and
        /// widget creation all depend on the mediator it stores.
        /// </summary>
        [Inject]
        private void Inject(SelectionPanelMediator selectionMediator)
        {
            _selectionPanelMediator = selectionMediator;
        }

        /// <summary>
        /// The default constructor
        /// </summary>
        /// <param name="guiProfile">GUI profile containing GUI panel reference</param>
        /// <param name="actions">GUI actions for selection</param>
        public SelectionGuiController(
            SelectionGUIProfile guiProfile, 
            SelectionGUIActions actions)
            : base(actions)
        {
            _guiProfile = guiProfile;
            _selectionPanelActions = actions;
        }
        
        /// <inheritdoc />
        protected override ICalriNiaGUIElement InitializeGUI()
        {
            // The panel is parented to the transform passed earlier through PassContentBody.
            _selectionPanel = Object.Instantiate(_guiProfile.SelectionPanelPrefab, _selectionGuiParent);
            _selectionPanel.SelectionGuiController = this;
            return base.InitializeGUI(_selectionPanel.gameObject);
        }

        /// <summary>
        /// Handed to each widget controller as a callback, so GUI objects it creates or destroys
        /// are registered with the base controller too.
        /// </summary>
        private void Gui_SelectionGuiDestroyed(GameObject obj)
        {
            DestroyGui(obj, true);
        }

        private void Gui_SelectionGuiElementInitialized(GameObject obj)
        {
            InitializeGUI(obj);
        }

        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (_selectionPanel)
            {
                var objToDestroy = _selectionPanel.gameObject;
                // The field is cleared before the base call, so later guarded calls already treat
                // the panel as gone.
                _selectionPanel = null;
                return base.DestroyGui(objToDestroy, true);
            }

            return null;
        }

        /// <inheritdoc />
        public void DestroyWidgetController()
        {
            // The widget GUI is unregistered first and the controller destroyed after.
            // _currentToolConfig is kept, so the next UpdateWidget with the same configuration
            // creates a fresh controller from the prefab.
            if (_currentWidgetController)
            {
                DestroyGui(_currentWidgetController.gameObject, true);
                _currentWidgetController.DestroyWidgetController();
                _currentWidgetController = null;
            }
        }

        public LocalizedSelectionGUIPanelConfiguration SelectionServiceConfig
        {
            get { return _selectionPanelMediator.Services.SelectionServiceConfig; }
        }

        /// <inheritdoc />
        public void InitializeGuiWithCurrentState(SelectionModel guiModel)
        {
            // This has no panel check, so it must run only after InitializeGUI has created the
            // panel.
            _selectionPanel.SelectionGuiController = this;

            _selectionPanel.Initialize();
            _selectionPanel.UpdateGui();
        }

        /// <inheritdoc />
        public void UpdateGui(bool requiresGui = true)
        {
            // The panel is refreshed only when it exists. With requiresGui true and no panel,
            // nothing happens at all. With requiresGui false and no panel, only the widget is
            // reconciled.
            if (!_selectionPanel && requiresGui)
            {
                return;
            }

            if (requiresGui || _selectionPanel)
            {
                _selectionPanel.UpdateGui();
            }
           
            UpdateWidget();
        }

        /// <inheritdoc />
        public void UpdateSmartSuggestion(HierarchyTreeElement parent)
        {
            if (!_selectionPanel)
            {
                return;
            }

            _selectionPanel.UpdateSmartSuggestion(parent);
        }

        /// <inheritdoc />
        public void EnableSelectionManipulationToggle()
        {
            if (!_selectionPanel)
            {
                return;
            }

            _selectionPanel.EnableSelectionToolToggle();
        }

        /// <inheritdoc />
        public void DisableSelectionManipulationToggle()
        {
            if (!_selectionPanel)
            {
                return;
            }

            _selectionPanel.DisableSelectionToolToggle();
        }

        public void PassContentBody(Transform parent)
        {
           _selectionGuiParent = parent;
        }

        /// <inheritdoc />
        public void SetSelectionManipulationToggle(bool isEnabled)
        {
            if (!_selectionPanel)
            {
                return;
            }

            _selectionPanel.UpdateSelectionManipulationToggle(isEnabled);
        }

        /// <inheritdoc />
        public void SwitchSelectionToolWhileClosingWindow()
        {
            // Asks the mediator for tool configuration index 0 first, so the controller affected
            // below is whichever one is current after that switch.
            _selectionPanelMediator.UpdateSelectionTool(0, true);

            if (_currentWidgetController)
            {
                // Moves the widget controller to the scene root, so it no longer sits inside the
                // window's hierarchy.
                _currentWidgetController.transform.SetParent(null);
            }
        }

        private void UpdateWidget()
        { 
            // With no configuration, the existing widget controller is left as it is.
            if (CurrentSelectionModel.CurrentToolConfiguration == null)
            {
                return;
            }

            // A change of the tool configuration must destroy the old widget
            if (_currentToolConfig != CurrentSelectionModel.CurrentToolConfiguration)
            {
                // Configurations are compared by reference. After a switch, the old controller is
                // torn down and the new configuration remembered, so a controller is spawned
                // below.
                if (_currentWidgetController)
                {
                    DestroyGui(_currentWidgetController.gameObject, true);
                    _currentWidgetController.DestroyWidgetController();
                    _currentWidgetController = null;
                }
                
                _currentToolConfig = CurrentSelectionModel.CurrentToolConfiguration;
            }

            var widgetPrefab = CurrentSelectionModel.CurrentToolConfiguration.WidgetPrefab;
            // An existing controller only learns the current selection mode and is never recreated
            // here.
            if(_currentWidgetController != null)
            {
                _currentWidgetController.HandleChangedMode(CurrentSelectionModel.SelectionMode);
            }
            else if (widgetPrefab)
            {
                // Without a panel, the widget is anchored to the app UI transform instead, then
                // placed at that anchor's local origin with no rotation.
                var spawnAnchor = _selectionPanel == null ? AppUiTransform : _selectionPanel.GetWidgetSpawnAnchor();

                _currentWidgetController = Object.Instantiate(widgetPrefab, spawnAnchor);
                var currentTransform = _currentWidgetController.transform;
                currentTransform.localPosition = Vector3.zero;
                currentTransform.localRotation = Quaternion.identity;

                var iCalriNiaInteractionPointerInputHandlers = _selectionPanelMediator.Services.InputHandlers;

                // The actions' delegate fields are passed by value as they stand now, together
                // with the input handlers and the two GUI registration callbacks.
                var widgetControllerParameters = new SelectionWidgetControllerParameters(iCalriNiaInteractionPointerInputHandlers,
                                                                 _selectionPanelActions.SelectionStarted,
                                                                 _selectionPanelActions.SelectionPreviewSimpleUpdated,
                                                                 _selectionPanelActions.SimpleSelectionPreviewCleared,
                                                                 _selectionPanelActions.SelectionPreviewUpdated,
                                                                 _selectionPanelActions.SelectionPreviewCleared,
                                                                 _selectionPanelActions.SelectionApplied,
                                                                 _selectionPanelActions.SelectionCancelled,
                                                                 Gui_SelectionGuiElementInitialized,
                                                                 Gui_SelectionGuiDestroyed
                                                                );

                // The widget object is registered with the base GUI before the controller
                // initializes, so callbacks fired during Initialize find it registered.
                InitializeGUI(_currentWidgetController.gameObject);
                _currentWidgetController.Initialize(widgetControllerParameters);
            }
        }

        /// <inheritdoc />
        public void UpdateState(ObjectInteractionState newState)
        {
            // The state applies itself to this controller before the panel, if present, is
            // updated.
            newState.ApplyState(this);

            if (_selectionPanel)
            {
                _selectionPanel.UpdateState(newState);
            }
        }
    }
}
