/*
 * Mediates a multi-panel window and keeps one panel mediator current for the selected mode. It
 * builds the window controller from the GUI containers and hands the undo/redo mediator to every
 * panel mediator. Opening wires each header tab to a mode, opens and initializes the controller,
 * then opens the current panel and refreshes the header. Mode requests from the tabs and from the
 * window's own event both go through ChangePanelMode, which closes the old panel before opening
 * the new one. The window body arrives through the BodyCreated callback and is shared with every
 * panel mediator. A panel is opened only once that body exists.
 */
using CalriNia.ARES.Systems.UserActionsHistory;
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Core.Mediators;
using UnityEngine;

namespace CalriNia.ARES.GlobalGUI.MultiPanelWindow
{
    /// <summary>
    /// Base class for a handler that handles a multipanel window type gui. The logic that is needed to control the
    /// window gui and all inner panel contents should happen here.
    /// <typeparam name="T">Eg. type of the multipanelwindow modes</typeparam>
    /// </summary>
    public abstract class MultiPanelWindowHandler<T> : BaseCalriNiaGUIMediator where T : Enum
    {
        protected ICalriNiaMultiPanelWindowGUIController<T> ElementController;

        [SerializeField]
        protected UndoRedoMediator _undoRedoMediator;

        [SerializeField]
        private bool _supportsUndoRedo;

        /// <summary>
        /// Starts as an empty delegate, so invoking it needs no subscribers; subclasses hook work
        /// that must run before the window opens.
        /// </summary>
        protected event Action BeforeOpened = () => {};

        /// <summary>
        /// Serialized, so the mode shown on first open comes from the inspector, or from the enum's
        /// default value if it is left unset.
        /// </summary>
        [SerializeField]
        private T _currentPanelMode;

        private bool _isOpen;

        private Transform _contentBody;

        private MultiPanelWindowActions<T> _guiActions;

        protected abstract List<MultiPanelWindowGUIContainer<T>> GUIContainers { get; }

        protected abstract List<BasePanelModeContainer<T>> PanelContainers { get; }

        protected bool IsOpen { get => _isOpen; set => _isOpen = value; }

        protected BasePanelMediator CurrentPanelMediator { get; set; }

        protected T CurrentPanelMode { get => _currentPanelMode; set => _currentPanelMode = value; }

        public override CalriNiaGUIActions SetGuiActions()
        {
            return new MultiPanelWindowActions<T>
            {
                CloseGUI = Gui_GuiClosed,
                BodyCreated = Gui_BodyCreated,
                SetGUIEnable = Gui_GuiEnabled,
                ModeChanged = Gui_ModeChanged
                
            };
        }


        public override void Initialize()
        {
            base.Initialize();
            // Fills _guiActions and the controller from GUIContainers; the matched container
            // itself is discarded.
            InitializeGuiParameters<MultiPanelWindowGUIContainer<T>, MultiPanelWindowActions<T>,
                ICalriNiaMultiPanelWindowGUIController<T>>(GUIContainers, out MultiPanelWindowGUIContainer<T> _,
                out _guiActions, out ICalriNiaMultiPanelWindowGUIController<T> guiController);
            ElementController = guiController;

            // Without an undo/redo mediator, initialization stops (logged as an error only when
            // undo/redo is required). The history subscription and the panel mediators are then
            // never set up.
            if (!_undoRedoMediator)
            {
                if (_supportsUndoRedo)
                    Debug.LogError("Failed to initialize undo/redo mediator");
                return;
            }
            _undoRedoMediator.HistoryServiceUpdateEvent += UndoRedoMediator_HistoryServiceUpdated;

            // update UndoRedo for panels.
            var panelContainerBase = PanelContainers.Select(p => p.PanelMediator);
            // Every panel mediator gets the same undo/redo mediator, so panels can reach it
            // through BasePanelMediator.UndoRedoMediator.
            foreach (var panelMediatorBase in panelContainerBase)
            {
                panelMediatorBase.UpdateUndoRedo(_undoRedoMediator);
            }
        }


        public override void OpenGUI()
        {
            OnBeforeOpened();

            _isOpen = true;
            foreach (var panelContainer in PanelContainers)
            {
                // foreach gives each iteration its own variable, so each tab's lambda captures its
                // own container's mode rather than the last one.
                panelContainer.HeaderTabContent.TabAction = () => HeaderTabs_ModeChanged(panelContainer.Mode);
            }

            if (ElementController == null)
            {
                Debug.LogError("No element controller available! Can not open panel.");
                return;
            }

            // The controller is opened first because the calls that follow all act on its window;
            // its initialization receives the shared actions and this handler's panel list.
            ElementController.OpenGUI();
            ElementController.InitializeGUI(_guiActions, _undoRedoMediator.Actions, PanelContainers);
            OpenPanel();
            ElementController.UpdatePanelModeContainers(PanelContainers);
            ElementController.UpdateHeaderContent(_currentPanelMode);
            // Undo and redo start disabled and the history state is then requested;
            // UndoRedoMediator_HistoryServiceUpdated sets both buttons whenever the history event
            // fires.
            ElementController.SetUndoEnabled(false);
            ElementController.SetRedoEnabled(false);
            _undoRedoMediator.Actions.GetHistoryServiceState();
        }

        private void OnBeforeOpened()
        {
            BeforeOpened?.Invoke();
        }

        protected void Gui_GuiClosed()
        {
            CloseGUI();
        }

        public override void CloseGUI()
        {
            _isOpen = false;
            ClosePanel();
            ElementController.CloseGui();
        }

        private void OpenPanel()
        {
            var panelMediator = GetPanelMediatorForCurrentMode();
            if (panelMediator == null)
            {
                Debug.LogError("No panel mediator available.");
                return;
            }

            // The mediator is recorded even without a body, so a later ClosePanel still closes it;
            // it is opened only once _contentBody exists.
            CurrentPanelMediator = panelMediator;
            if (_contentBody)
            {
                panelMediator.PassContentToController(_contentBody);
                panelMediator.OpenGUI();
            }
        }

        protected void ClosePanel()
        {
            if (CurrentPanelMediator == null)
                return;

            CurrentPanelMediator.CloseGUI();
            CurrentPanelMediator = null;
        }


        private BasePanelMediator GetPanelMediatorForCurrentMode()
        {
            // If PanelContainers has duplicate modes, the first matching entry wins.
            var panelContainer = PanelContainers.FirstOrDefault(c => c.Mode.Equals(_currentPanelMode));
            if (panelContainer == null)
            {
                Debug.LogError($"No panel for mode {_currentPanelMode} found");
                return null;
            }
            return panelContainer.PanelMediator;
        }

        protected void Gui_BodyCreated(object sender, Transform go)
        {
            // Every panel mediator receives the body, not only the current one, so a later mode
            // switch can open its panel inside it.
            _contentBody = go;
            foreach (var container in PanelContainers)
                container.PanelMediator.PassContentToController(_contentBody);
        }

        private void HeaderTabs_ModeChanged(T mode)
        {
            ChangePanelMode(mode);
        }

        protected void Gui_ModeChanged (object sender, T mode)
        {
            ChangePanelMode(mode);
        }

        public void ChangePanelMode(T newMode)
        {
            // Re-selecting the active mode does nothing, so the open panel is not closed and
            // reopened.
            if (Equals(newMode, _currentPanelMode))
                return;

            ClosePanel();
            _currentPanelMode = newMode;
            OpenPanel();
        }

        protected void Gui_GuiEnabled(object sender, bool isEnabled)
        {
            SetGUIEnabled(isEnabled);
        }

        /// <summary>
        /// Runs on each history update once Initialize has subscribed; for example, canUndo true
        /// and canRedo false enables only the undo button.
        /// </summary>
        private void UndoRedoMediator_HistoryServiceUpdated(bool canUndo, bool canRedo)
        {
            ElementController.SetUndoEnabled(canUndo);
            ElementController.SetRedoEnabled(canRedo);
        }
    }
}
