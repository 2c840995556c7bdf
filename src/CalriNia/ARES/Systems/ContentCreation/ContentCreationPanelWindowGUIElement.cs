/*
 * Adds and removes child panels inside the window body as they are opened and closed. Stacking and
 * comparing panels come from injected factories, driven by signals that Initialize subscribes to.
 * The annotation panel is instantiated from the annotation mediator's prefab, driven by the
 * mediator's event that the Inject method subscribes to. OnDestroy removes all three
 * subscriptions. Each panel type is held in one field, so removal always acts on the most recently
 * created instance.
 */
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.Systems.ObjectInteraction.Annotation;
using CalriNia.ARES.Systems.ObjectInteraction.CompareTool;
using CalriNia.ARES.Systems.ObjectInteraction.StackTool;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.VeldeLin.Utilities.Enums;
using Sirenix.Utilities;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.ContentCreation
{
    /// <summary>
    /// GUI Element for Content Creation Panel 
    /// </summary>
    public class ContentCreationPanelWindowGUIElement : MultiPanelWindowGUIElement<ContentCreationMode>
    {
        /// <summary>
        /// Subscriptions made in Initialize are removed in OnDestroy with the same method groups,
        /// which is what lets Unsubscribe match them.
        /// </summary>
        [Inject] private SignalBus _signalBus;

        [Inject] private readonly StackingPanel.Factory _stackingPanelFactory;

        [Inject] private readonly ComparingPanel.Factory _comparingPanelFactory;

        /// <summary>
        /// Each field holds only the latest created instance, and the remove methods destroy
        /// whatever it currently refers to.
        /// </summary>
        private StackingPanel _stackingPanel;
        private ComparingPanel _comparePanel;
        private AnnotationPanel _annotationPanel;

        /// <summary>
        /// Set by method injection, and used both to receive open and close events and to hand the
        /// created panel back to the mediator.
        /// </summary>
        private AnnotationMediator _annotationMediator;

        public override void Initialize(MultiPanelWindowActions<ContentCreationMode> actions,
            UndoRedoActions undoRedoActions, List<BasePanelModeContainer<ContentCreationMode>> containers)
        {
            base.Initialize(actions, undoRedoActions, containers);
            _signalBus.Subscribe<StackingPanelOpenedSignal>(Signal_StackingPanelOpened);
            _signalBus.Subscribe<ComparingPanelOpenedSignal>(Signal_ComparingPanelOpened);
        }
        
        private void Signal_ComparingPanelOpened(ComparingPanelOpenedSignal signal)
        {
            // IsOpen true builds a new comparing panel, and false destroys the current one.
            if (signal.IsOpen)
                CreateComparingPanel();
            else
                RemoveComparingPanel();
        }
        
        private void CreateComparingPanel()
        {
            _comparePanel = _comparingPanelFactory.Create();
            // With worldPositionStays false the panel keeps its local position, rotation and scale
            // relative to Body instead of preserving its world placement.
            _comparePanel.transform.SetParent(Body.transform, false);
        }

        private void RemoveComparingPanel()
        {
            Destroy(_comparePanel.gameObject);
        }

        private void Signal_StackingPanelOpened(StackingPanelOpenedSignal signal)
        {
            // IsOpen true builds a new stacking panel, and false destroys the current one.
            if (signal.IsOpen)
                CreatePanel();
            else
                RemovePanel();
        }


        private void CreatePanel()
        {
            _stackingPanel = _stackingPanelFactory.Create();
            _stackingPanel.transform.SetParent(Body.transform, false);

            // After reparenting, every UiCornerHandler under the new panel recomputes its corners
            // so they match the panel's new parent.
            _stackingPanel.GetComponentsInChildren<UiCornerHandler>().ForEach(handler => handler.UpdateCorners());
        }

        private void RemovePanel()
        {
            // The field is not cleared, so it still refers to the destroyed object until the next
            // CreatePanel.
            Destroy(_stackingPanel.gameObject);
        }
        
        public override void OnDestroy()
        {
            _signalBus.Unsubscribe<StackingPanelOpenedSignal>(Signal_StackingPanelOpened);
            _signalBus.Unsubscribe<ComparingPanelOpenedSignal>(Signal_ComparingPanelOpened);
            // This is the counterpart of the subscription made in the Inject method.
            _annotationMediator.AnnotationPanelOpened -= Mediator_OnPanelIsOpen;
        }
        
        /// <summary>
        /// Called by Zenject during injection, and the handler is attached only when a mediator was
        /// supplied.
        /// </summary>
        [Inject]
        private void Inject(AnnotationMediator annotationMediator)
        {
            _annotationMediator = annotationMediator;
            if (_annotationMediator != null)
            {
                _annotationMediator.AnnotationPanelOpened += Mediator_OnPanelIsOpen;
            }
        }
        
        private void Mediator_OnPanelIsOpen(bool isOpen, BasePanelMediator panelMediator)
        {
            if (isOpen)
                CreatePanel(panelMediator);
            else RemovePanel(panelMediator);
        }
        
        private void CreatePanel(BasePanelMediator panelMediator)
        {
            // The event carries the mediator that raised it, and only the annotation mediator is
            // handled here, while any other mediator is ignored.
            if (panelMediator == _annotationMediator)
            {
                _annotationPanel = Instantiate(_annotationMediator.GUIPrefab, Body.transform);
                // Gives the mediator a reference to its new panel, which RemovePanel clears again.
                _annotationMediator.AnnotationPanel = _annotationPanel;
            }
        }

        private void RemovePanel(BasePanelMediator panelMediator)
        {
            // The null check makes a repeated close do nothing instead of destroying twice.
            if (panelMediator == _annotationMediator && _annotationPanel != null)
            {
                Destroy(_annotationPanel.gameObject);
                _annotationMediator.AnnotationPanel = null;
            }
        }
    }
}
