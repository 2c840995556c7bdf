/*
 * Drives the manipulation panel and the in-scene manipulation widgets from a ManipulationModel.
 * ManipulationGuiController creates and destroys the panel and forwards each model change to it.
 * Every update is then passed to ManipulationWidgetHandler, which decides whether to destroy,
 * create or reposition widgets. The handler reads the model and the current interaction state back
 * through the controller, so the controller must receive its mediator through injection before any
 * update runs. WidgetInfo carries per-widget placement data between handler steps.
 * ElementMeshRenderersProperty attaches a ManipulationObjectInformation to a hierarchy element.
 */
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.VeldeLin;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.HierarchyService;
using CalriNia.VeldeLin.Definitions.InputService;
using CalriNia.VeldeLin.Definitions.ObjectInteractionService.ManipulationService;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Utilities.ObjectInteractionUtils.ManipulationUtils;
using CalriNia.Services.HierarchyService;
using System;
using System.Collections.Generic;
using System.Linq;
using Zenject;
using Microsoft.MixedReality.GraphicsTools;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UtilityBox;

namespace CalriNia.ARES.Systems.ObjectInteraction.Manipulation
{
    /// <summary>
    /// Owns the single panel instance and a list of localized dropdown items. Every Update* method
    /// refreshes one panel field, then asks the widget handler to reconcile widgets with the same
    /// model. Most Update* methods do nothing while the panel is closed.
    /// </summary>
    public class ManipulationGuiController : BaseUiController, ICalriNiaManipulationGUIController
    {
        /// <summary>
        /// Given to every instantiated panel so it has a fixed name in the scene hierarchy.
        /// </summary>
        private const string MANIPULATION_PANEL_NAME = "ManipulationGUIPanel";
        /// <summary>
        /// Set by PassContentBody; it must be set before InitializeGUI, or Unity instantiates the
        /// panel at the scene root.
        /// </summary>
        private Transform _guiParent;
        private readonly ManipulationGUIProfile _guiProfile;
        private ManipulationPanel _manipulationPanel;
        private readonly ManipulationGUIActions _manipulationHandlerGuiActions;
        /// <summary>
        /// Tool configuration the current widgets were built for; UpdateWidgets compares it by
        /// reference to detect a tool change.
        /// </summary>
        private BaseManipulationToolConfiguration _currentToolConfig;

        /// <summary>
        /// Used for widget rotation in global reference space; set from the model's services on
        /// initialization or through UpdateAppWorld.
        /// </summary>
        private Transform _appWorld;
        public ManipulationGUIActions GuiActions => _manipulationHandlerGuiActions;

        public BaseManipulationToolConfiguration ToolConfig
        {
            get => _currentToolConfig;
            set => _currentToolConfig = value;
        }

        public Transform AppWorld => _appWorld;

        private ManipulationPanelMediator _manipulationPanelMediator;
        /// <summary>
        /// Reads through the injected mediator, so it throws if used before Inject has run.
        /// </summary>
        public ManipulationModel ManipulationModel => _manipulationPanelMediator.ManipulationModel;
        public ManipulationPanelMediator ManipulationMediator => _manipulationPanelMediator;

        private ManipulationWidgetHandler _widgetHandler;

        /// <summary>
        /// Zenject method injection runs after the constructor, so the constructor must not touch
        /// the mediator or ManipulationModel.
        /// </summary>
        [Inject]
        void Inject(ManipulationPanelMediator manipulationPanelMediator)
        {
            _manipulationPanelMediator = manipulationPanelMediator;
        }

        public ManipulationGuiController(ManipulationGUIProfile guiProfile, ManipulationGUIActions guiActions) : base(guiActions)
        {
            _guiProfile = guiProfile;
            _manipulationHandlerGuiActions = guiActions;
            // The handler keeps this controller and reads the model, mediator and tool config
            // lazily through it, so creating it here before injection is fine.
            _widgetHandler = new ManipulationWidgetHandler(this);
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            // Unity's Instantiate returns a copy of the prefab component, parented under the
            // content body.
            _manipulationPanel = UnityEngine.Object.Instantiate(_guiProfile.ManipulationPanelPrefab, _guiParent);
            _manipulationPanel.name = MANIPULATION_PANEL_NAME;
            // The base overload registers the new panel's GameObject as a GUI element and returns
            // it.
            return InitializeGUI(_manipulationPanel.gameObject);
        }

        public bool IsPanelOpen()
        {
            // Unity's overloaded null check also treats a destroyed panel as closed, so this
            // doubles as the "panel exists" guard for the Update* methods.
            return _manipulationPanel != null;
        }

        public override void CloseGui()
        {
            // DestroyGui returns null when no panel is open, and that null is what OnGuiClosed
            // then receives.
            var guiElement = DestroyGui();
            OnGuiClosed(guiElement);
        }

        protected override ICalriNiaGUIElement DestroyGui()
        {
            // Closing twice is harmless: the second call finds no panel and returns null.
            if (!_manipulationPanel)
            {
                return null;
            }

            var go = _manipulationPanel.gameObject;
            // Cleared before destruction so IsPanelOpen reports false during any callbacks
            // triggered while the GameObject is torn down.
            _manipulationPanel = null;
            // Dropdown items were registered separately as GUI elements, so they are released here
            // along with the panel.
            ClearLocalizedDropdownItems();
            return DestroyGui(go);
        }

        /// <summary>
        /// Requires an open panel: _manipulationPanel is dereferenced without a check, so call this
        /// only after InitializeGUI.
        /// </summary>
        public void InitializeGUIWithCurrentState(ManipulationModel state)
        {
            _appWorld = state.Services.AppWorld;
            // The callback registers each dropdown item the panel spawns, so localized items are
            // tracked and released on close.
            _manipulationPanel.Initialize(state.Services.LocalizedServiceConfig, _manipulationHandlerGuiActions, ManipulationPanel_DropdownItemInstantiated);
            // Pushes the full model to the panel and the widgets after the one-time setup.
            UpdateGui(state);
        }

        public void UpdateAppWorld(Transform appWorld)
        {
            _appWorld = appWorld;
        }

        public void ResetButtonDings()
        {
            if (_manipulationPanel)
            {
                _manipulationPanel.ResetButtonDings();
            }
        }

        /// <summary>
        /// Dropdown item GameObjects registered as GUI elements; owned here so
        /// ClearLocalizedDropdownItems can unregister them when the panel closes.
        /// </summary>
        private readonly List<GameObject> _localizedDropdownItems = new List<GameObject>();

        private void ManipulationPanel_DropdownItemInstantiated(object sender, ListItemInstantiatedEventArgs args)
        {
            // Each new list item is registered as a GUI element the same way the panel was.
            InitializeGUI(args.ListItemGameObject);
            _localizedDropdownItems.Add(args.ListItemGameObject);
        }

        private void ClearLocalizedDropdownItems()
        {
            foreach (GameObject g in _localizedDropdownItems)
            {
                // The false argument is passed to the base DestroyGui overload; the items are
                // children of the panel, which the caller destroys next.
                DestroyGui(g, false);
            }

            _localizedDropdownItems.Clear();
        }

        /// <summary>
        /// Lets the widget handler register freshly instantiated widget GameObjects as GUI
        /// elements.
        /// </summary>
        public void ReInitialize(GameObject go)
        {
            InitializeGUI(go);
        }

        /// <summary>
        /// A full refresh: the panel is optional here, and widgets are reconciled with requiresGui
        /// false, so bounding widgets still update with the panel closed.
        /// </summary>
        public void UpdateGui(ManipulationModel state)
        {
            if (_manipulationPanel)
            {
                _manipulationPanel.UpdateGui(state);
            }
            _widgetHandler.UpdateWidgets(state, false);
        }

        public void UpdateFixedRotateStep(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateFixedRotateStep(state.FixedRotateStep);
            _widgetHandler.UpdateWidgets(state, true);
        }

        public void UpdateFixedMoveAxis(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateFixedMoveAxis(state.FixedMoveAxis);
            _widgetHandler.UpdateWidgets(state, true);
        }

        public void UpdateFixedRotateAxis(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateFixedRotateAxis(state.FixedRotateAxis);
            _widgetHandler.UpdateWidgets(state, true);
        }

        public void UpdateFixedMoveStep(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateFixedMoveStep(state.FixedMoveStep);
            _widgetHandler.UpdateWidgets(state, true);
        }

        public void UpdateFixedScaleStep(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            // Forwards state.ApplyScale to the panel's apply-scale update, the same as
            // UpdateApplyScaleStep.
            _manipulationPanel.UpdateApplyScaleStep(state.ApplyScale);
            _widgetHandler.UpdateWidgets(state, true);
        }

        public void UpdateApplyScaleStep(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateApplyScaleStep(state.ApplyScale);
            _widgetHandler.UpdateWidgets(state, true);
        }

        /// <summary>
        /// Selection changes always reach the panel if it is open; widgets are reconciled only when
        /// some already exist, with the panel requirement still applied.
        /// </summary>
        public void UpdateObjectsToManipulate(ManipulationModel state)
        {
            if (_manipulationPanel)
            {
                _manipulationPanel.UpdateObjectsToManipulate(state.ObjectsToManipulate);
            }

            if (ManipulationModel.WidgetCount > 0)
            {
                _widgetHandler.UpdateWidgets(state, true);
            }
        }

        public void UpdateMultipleObjectsBehavior(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateMultipleObjectsBehavior(state.MultipleObjectBehaviorType);
            _widgetHandler.UpdateWidgets(state, true);
        }

        public void UpdateReferenceSpace(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateReferenceSpace(state.ReferenceSpace);
            _widgetHandler.UpdateWidgets(state, true);
        }

        /// <summary>
        /// Changing the bounds type also pushes reference space and reference position, so those
        /// panel fields are refreshed together.
        /// </summary>
        public void UpdateBoundsType(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateBoundsType(state.BoundsType);
            _manipulationPanel.UpdateReferenceSpace(state.ReferenceSpace);
            _manipulationPanel.UpdateReferenceTransform(state.ReferencePosition);
            _widgetHandler.UpdateWidgets(state, true);
        }

        public void UpdateReferenceTransform(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateReferenceTransform(state.ReferencePosition);
            _widgetHandler.UpdateWidgets(state, true);
        }

        /// <summary>
        /// With requiresGui true and no panel, nothing happens. With false, the panel is updated if
        /// present, and widgets are reconciled even without it.
        /// </summary>
        public void UpdateTool(ManipulationModel state, bool requiresGui)
        {
            if (requiresGui && !_manipulationPanel) return;
            if (_manipulationPanel)
            {
                _manipulationPanel.UpdateTool(state);
            }
            _widgetHandler.UpdateWidgets(state, requiresGui);
        }

        public void UpdateLockAxes(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateLockAxes(state.LockAxes);
            _widgetHandler.UpdateWidgets(state, true);
        }

        public void UpdateConstraints(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateConstraints(state.ManipulationConstraintConfig);
            _widgetHandler.UpdateWidgets(state, true);
        }

        public void UpdateSnappingType(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateSnappingType(state.SnappingMode);
            _widgetHandler.UpdateWidgets(state, true);
        }

        public void UpdateSnappingReference(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateSnappingReference(state.SnappingReference);
            _widgetHandler.UpdateWidgets(state, true);
        }

        public void UpdateMoveStep(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateMoveStep(state.MoveStep);
            _widgetHandler.UpdateWidgets(state, true);
        }

        public void UpdateRotationStep(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateRotationStep(state.RotationStep);
            _widgetHandler.UpdateWidgets(state, true);
        }

        public void UpdateScaleStep(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateScaleStep(state.ScaleStep);
            _widgetHandler.UpdateWidgets(state, true);
        }

        public void UpdateTapToPlaceRotation(ManipulationModel state)
        {
            if (!_manipulationPanel) return;
            _manipulationPanel.UpdateTapToPlaceRotation(state.TapToPlaceRotation);
            _widgetHandler.UpdateWidgets(state, true);
        }

        /// <summary>
        /// Only toggles active state. The widgets stay in the model, and destroyed entries are
        /// skipped through Unity's null check.
        /// </summary>
        public void SetWidgetsEnabled(bool widgetsEnabled)
        {
            foreach (var widget in this.ManipulationModel.Widgets)
            {
                if (widget)
                {
                    widget.gameObject.SetActive(widgetsEnabled);
                }
            }
        }

        /// <summary>
        /// Reconciles widgets without touching the panel, still subject to the open-panel rule for
        /// non-bounds tools.
        /// </summary>
        public void SetBoundingVisual(ManipulationModel state)
        {
            _widgetHandler.UpdateWidgets(state, true);
        }

        public void PassContentBody(Transform parent)
        {
            _guiParent = parent;
        }

        /// <summary>
        /// Each widget is unregistered and destroyed through the base GUI path. Afterwards the
        /// model's list is cleared, so WidgetCount becomes 0 and the next reconcile rebuilds from
        /// scratch.
        /// </summary>
        public void DestroyAllWidgets()
        {
            foreach (var widget in this.ManipulationModel.Widgets)
            {
                if (widget)
                {
                    DestroyGui(widget.gameObject);
                }
            }

            this.ManipulationModel.ClearWidgets();
        }

        public void UpdateState(ObjectInteractionState newState)
        {
            // The new state applies itself to this controller first, so the panel sees the
            // controller already updated.
            newState.ApplyState(this);
            if (_manipulationPanel)
            {
                _manipulationPanel.UpdateState(newState);
            }
        }
    }

    /// <summary>
    /// Keeps the widgets in the scene consistent with the model. UpdateWidgets destroys stale
    /// widgets and creates missing ones, then repositions existing ones. Locked hierarchy elements
    /// are moved out of the selection before widgets are placed.
    /// </summary>
    public class ManipulationWidgetHandler
    {
        private ManipulationModel _manipulationModel => _controller.ManipulationModel;

        /// <summary>
        /// Read on each access from the mediator, so it reflects the interaction state at the time
        /// UpdateWidgets runs.
        /// </summary>
        private ObjectInteractionState _currentInteractionState => _controller.ManipulationMediator.CurrentState;
        private ManipulationGuiController _controller;

        public ManipulationWidgetHandler(ManipulationGuiController manipulationGuiController)
        {
            _controller = manipulationGuiController;
        }

        /// <summary>
        /// Position comes from the reference position over all selected objects. Rotation follows
        /// the app world in Global space and the object's own rotation in any other space.
        /// </summary>
        private void AddWidgetPositionAndRotation(WidgetInfo info)
        {
            info.Position = ManipulationUtilities.GetManipulationOriginPosition(info.ManipulationModel.ReferencePosition, info.AllManipulatedObjects);
            if (info.ManipulationModel.ReferenceSpace == ReferenceSpace.Global)
            {
                info.Rotation = _controller.AppWorld.rotation;
            }
            else
            {
                info.Rotation = info.ManipulatedObject.Transform.rotation;
            }
        }

        /// <summary>
        /// WidgetPrefab holds a live widget instance at this point; the pattern match picks the
        /// widget-specific refresh.
        /// </summary>
        private void UpdateWidget(WidgetInfo widgetInfo)
        {
            var model = widgetInfo.ManipulationModel;
            var widgetPrefab = widgetInfo.WidgetPrefab;

            if (widgetPrefab is BoundingBoxWidget boundingBoxWidget)
            {
                // A bounding box is moved only when the reference position is Center; otherwise it
                // keeps its transform and only its model-driven state is refreshed.
                if (model.ReferencePosition == ReferencePosition.Center)
                {
                    widgetPrefab.UpdateTransform(widgetInfo.Position, widgetInfo.Rotation);
                }

                boundingBoxWidget.UpdateWidget(model);
            }
            else if (widgetPrefab is MoveablesWidget moveablesWidget)
            {
                widgetPrefab.UpdateTransform(widgetInfo.Position, widgetInfo.Rotation);
                // Moveable handles hide or disable axes according to the model's lock mask.
                moveablesWidget.HandleLockAxis(model.LockAxes);
            }
            else if (widgetPrefab is TapToPlaceWidget tapToPlaceWidget)
            {
                widgetPrefab.UpdateTransform(widgetInfo.Position, widgetInfo.Rotation);
                tapToPlaceWidget.HandleRotateMode(model.TapToPlaceRotation);
            }
        }

        private void AddWidget(WidgetInfo info)
        {
            // The prefab is instantiated at the computed pose under the controller's app world
            // transform.
            BaseManipulationWidget widgetGo = UnityEngine.Object.Instantiate(info.WidgetPrefab, info.Position, info.Rotation, _controller.AppWorldTransform);

            var model = info.ManipulationModel;
            var manipulatedObjects = info.ManipulationModel.ObjectsToManipulate;

            // The args carry the pose, the input handlers and the full selection, and also keep
            // the WidgetInfo that built them.
            var widgetArgs = new ARESManipulationWidgetArgs(info.Position, info.Rotation, info.InputHandlers, manipulatedObjects, model.ReferencePosition, _controller.GuiActions)
            {
                WidgetInfo = info
            };

            widgetGo.AddWidget(widgetArgs);

            // Registers the widget as a GUI element, then records it in the model keyed by its
            // manipulated object so IndividualCenter updates can find it later.
            _controller.ReInitialize(widgetGo.gameObject);
            _manipulationModel.AddWidget(info.ManipulatedObject, widgetGo);
        }

        /// <summary>
        /// Reconciliation order matters: the destroy checks run first, then creation happens only
        /// when no widgets remain, and every run ends with a reposition.
        /// </summary>
        public void UpdateWidgets(ManipulationModel state, bool requiresGui)
        {
            // Bounding box widgets are exempt from the open-panel rule and from the count check
            // below, so they keep tracking objects with the panel closed.
            bool isBoundsTool = state.ToolConfiguration.ToolType == typeof(BoundingBoxTool);
            if (requiresGui && !isBoundsTool && !_controller.IsPanelOpen()) return;
            if (!state.HasWidgetsEnabled)
            {
                _controller.DestroyAllWidgets();
                return;
            }

            // Destroy Widgets only if ToolVariation has changed
            if (_controller.ToolConfig != state.ToolConfiguration)
            {
                _controller.DestroyAllWidgets();
                _controller.ToolConfig = state.ToolConfiguration;
            }
            bool hasObjects = state.ObjectsToManipulate.Count != 0;
            if (!hasObjects)
            {
                _controller.DestroyAllWidgets();
            }

            // Example: two selected objects with one widget in IndividualCenter mode is a
            // mismatch, so all widgets are rebuilt. In PivotCenter with three objects there is one
            // widget, so non-bounds widgets are rebuilt on every update.
            if (state.ObjectsToManipulate.Count != _manipulationModel.WidgetCount && state.ToolConfiguration.ToolType != typeof(BoundingBoxTool))
            {
                _controller.DestroyAllWidgets();
            }

            var widgetPrefab = state.ToolConfiguration.WidgetPrefab;
            if (!hasObjects || !widgetPrefab) return;

            // Widgets are created or moved only while the manipulation tab is selected, although
            // the destroy checks above still run in every state.
            if (_currentInteractionState.State != InteractionState.ManipulationTabSelected) return;
            if (_manipulationModel.WidgetCount == 0)
            {
                // The update after creation runs the widget-specific refresh, such as the
                // lock-axis or rotate-mode handling, on the new widgets.
                AddNewWidget(state);
                UpdateExistingWidget(state);
            }
            else
            {
                UpdateExistingWidget(state);
            }
        }

        /// <summary>
        /// First moves selected objects whose hierarchy element is locked into
        /// LockedObjectsToManipulate. Then it instantiates one pivot widget or one widget per
        /// remaining object.
        /// </summary>
        private void AddNewWidget(ManipulationModel state)
        {
            var lockElements = _controller.ManipulationMediator.LockHierarchyElements;
            var hierarchyElementsOfManipulatingObjects = state.ObjectsToManipulate.Select(i => i.HierarchyElementOfManipulationObject()).ToList();
            // Counts lock elements found among the selection. When that count equals the selection
            // size, every selected element is treated as locked and no widget is created.
            if (lockElements.Select(i => hierarchyElementsOfManipulatingObjects.Contains(i)).Where(j => j).Count() == hierarchyElementsOfManipulatingObjects.Count) return;

            // A snapshot copy, so index i still matches hierarchyElementsOfManipulatingObjects
            // while items are removed from the live list.
            var objectsToManipulate = state.ObjectsToManipulate.ToList();
            for (int i = 0; i < hierarchyElementsOfManipulatingObjects.Count; i++)
            {
                if (lockElements.Contains(hierarchyElementsOfManipulatingObjects[i]))
                {
                    var go = objectsToManipulate.ElementAt(i);
                    state.ObjectsToManipulate.Remove(go);
                    state.LockedObjectsToManipulate.Add(go);
                }
            }

            var prefab = state.ToolConfiguration.WidgetPrefab;
            var manipulatedObjects = state.ObjectsToManipulate;
            var inputHandlers = state.Services.InputHandlers;

            switch (state.MultipleObjectBehaviorType)
            {
                // One widget for the whole selection, placed from all objects and oriented by the
                // first remaining object.
                case MultipleObjectBehaviorType.PivotCenter:

                    var averageWidgetInfo = new WidgetInfo()
                    {
                        ManipulationModel = state, AllManipulatedObjects = manipulatedObjects, ManipulatedObject = manipulatedObjects[0], WidgetPrefab = prefab, InputHandlers = inputHandlers,
                    };

                    AddWidgetPositionAndRotation(averageWidgetInfo);
                    AddWidget(averageWidgetInfo);
                    break;
                // One widget per object. The same WidgetInfo is refilled for each object before
                // AddWidget instantiates from it.
                case MultipleObjectBehaviorType.IndividualCenter:
                    var individualWidgetInfo = new WidgetInfo()
                    {
                        ManipulationModel = state, AllManipulatedObjects = manipulatedObjects, WidgetPrefab = prefab, InputHandlers = inputHandlers,
                    };

                    foreach (var manipulatedObject in manipulatedObjects)
                    {
                        individualWidgetInfo.ManipulatedObject = manipulatedObject;
                        AddWidgetPositionAndRotation(individualWidgetInfo);
                        AddWidget(individualWidgetInfo);
                    }

                    break;
            }
        }

        /// <summary>
        /// Repeats the lock filtering and then moves the existing widgets. If the whole selection
        /// is locked, every widget is destroyed.
        /// </summary>
        private void UpdateExistingWidget(ManipulationModel state)
        {
            var lockElements = _controller.ManipulationMediator.LockHierarchyElements;
            var hierarchyElementsOfManipulatingObjects = state.ObjectsToManipulate.Select(i => i.HierarchyElementOfManipulationObject()).ToList();

            // Example: with selection elements {A, B} and lock elements {A, B, C}, two lock
            // elements match and the count equals 2, so all widgets are removed.
            if (lockElements.Select(i => hierarchyElementsOfManipulatingObjects.Contains(i)).Where(j => j).Count() == hierarchyElementsOfManipulatingObjects.Count)
            {
                _controller.DestroyAllWidgets();
                return;
            }

            var objectsToManipulate = state.ObjectsToManipulate.ToList();
            for (int i = 0; i < hierarchyElementsOfManipulatingObjects.Count; i++)
            {
                if (lockElements.Contains(hierarchyElementsOfManipulatingObjects[i]))
                {
                    var go = objectsToManipulate.ElementAt(i);
                    state.ObjectsToManipulate.Remove(go);
                    state.LockedObjectsToManipulate.Add(go);
                }
            }

            var manipulatedObjects = state.ObjectsToManipulate;

            switch (state.MultipleObjectBehaviorType)
            {
                case MultipleObjectBehaviorType.PivotCenter:

                    // The pivot pose is computed once and applied to every existing widget.
                    var averageWidgetInfo = new WidgetInfo() { ManipulationModel = state, AllManipulatedObjects = manipulatedObjects, ManipulatedObject = manipulatedObjects[0] };

                    AddWidgetPositionAndRotation(averageWidgetInfo);
                    
                    foreach (var widget in _manipulationModel.Widgets)
                    {
                        averageWidgetInfo.WidgetPrefab = widget;
                        UpdateWidget(averageWidgetInfo);
                    }

                    break;
                case MultipleObjectBehaviorType.IndividualCenter:
                    var individualWidgetInfo = new WidgetInfo() { ManipulationModel = state, AllManipulatedObjects = manipulatedObjects };

                    foreach (var manipulatedObject in manipulatedObjects)
                    {
                        individualWidgetInfo.ManipulatedObject = manipulatedObject;
                        // Objects without a registered widget are skipped rather than given a new
                        // one; creation happens only in AddNewWidget.
                        if (_manipulationModel.GetWidget(manipulatedObject, out var widgetPrefab))
                        {
                            individualWidgetInfo.WidgetPrefab = widgetPrefab;
                            AddWidgetPositionAndRotation(individualWidgetInfo);
                            UpdateWidget(individualWidgetInfo);
                        }
                    }

                    break;
            }
        }
    }

    /// <summary>
    /// Mutable data carrier filled in stages: the object fields first, then the pose by
    /// AddWidgetPositionAndRotation, and the widget when one is created or looked up.
    /// </summary>
    public class WidgetInfo
    {
        public List<ManipulationObjectInformation> AllManipulatedObjects;
        public ManipulationObjectInformation ManipulatedObject;
        /// <summary>
        /// Holds the prefab during creation and the live widget instance during updates.
        /// </summary>
        public BaseManipulationWidget WidgetPrefab;
        public Vector3 Position;
        public Quaternion Rotation;
        public ManipulationModel ManipulationModel;
        public ICalriNiaInteractionPointerInputHandler[] InputHandlers;
    }

    /// <summary>
    /// A hierarchy property whose value is a ManipulationObjectInformation built from its element;
    /// it always includes children and has no binary form.
    /// </summary>
    public class ElementMeshRenderersProperty : IHierarchyElementProperty<ManipulationObjectInformation>
    {
        private ManipulationObjectInformation _value;

        public ElementMeshRenderersProperty(HierarchyTreeElement reference)
        {
            Reference = reference;
            // The information is built from the element once, at construction.
            _value = new ManipulationObjectInformation(Reference);
        }

        public HierarchyTreeElement Reference { get; private set; }
        public bool IncludeChildren { get => true; }
        public event EventHandler<PropertyEventArgs> OnPropertyChanged;

        public ManipulationObjectInformation Value
        {
            get => _value;
            // Assigning a value rebuilds the information from Reference.
            set => _value = new ManipulationObjectInformation(Reference);
        }

        public ManipulationObjectInformation DefaultValue => null;
        /// <summary>
        /// True only once _value is null, which happens after Destroy.
        /// </summary>
        public bool HasDefaultValue => _value == DefaultValue;
        public void Init()
        {
        }

        /// <summary>
        /// Drops both references so the element and its information can be released;
        /// HasDefaultValue becomes true afterwards.
        /// </summary>
        public void Destroy()
        {
            Reference = null;
            _value = null;
        }

        public byte[] ValueToBytes(BinarySerializationProvider serializationProvider)
        {
            // Binary serialization is unsupported; any serialization provider path that reaches
            // this property throws NotSupportedException.
            throw new NotSupportedException();
        }

        public void SetValueFromBytes(BinarySerializationProvider serializationProvider, byte[] bytes, bool calledFromService = true)
        {
            // Restoring from bytes throws for the same reason, so this property cannot be loaded
            // from saved data.
            throw new NotSupportedException();
        }
    }
}
