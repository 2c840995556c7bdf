/*
 * Creates and drives one multi-panel window whose panels are keyed by an enum of modes. When the
 * detachable-menu base asks for the GUI, the override instantiates the profile prefab under the
 * app UI, then offsets it, names it and subscribes to its mode-change event. It then reports the
 * window body transform through Actions.BodyCreated. Mode changes and enable toggles are forwarded
 * to that same Actions object, which the owning handler supplies. Apart from the undo/redo
 * setters, the methods expect the window to exist.
 */
using System;
using System.Collections.Generic;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.VeldeLin.Core.GUI;
using UnityEngine;
using CalriNia.ARES.GlobalGUI.DetachableGUIElement;

namespace CalriNia.ARES.GlobalGUI.MultiPanelWindow
{
    public abstract class BasePanelGUIController<T> : ARESDetachableMenuGUIController, ICalriNiaMultiPanelWindowGUIController<T> where T : Enum
    {
        protected abstract MultiPanelWindowGUIElement<T> GUIPanelWindow { get; set; }

        protected abstract string WindowName { get; }

        protected abstract Vector3 WindowPanelOffset { get; }

        private MultiPanelWindowActions<T> Actions { get; }

        private MultiPanelWindowGUIProfile<T> GUIProfile { get; }

        private Transform MultiPanelWindowParent { get; set; }

        /// <summary>
        /// Set by UpdatePanelModeContainers and reapplied by UpdateHeaderContent; it stays null
        /// until that first call.
        /// </summary>
        private List<BasePanelModeContainer<T>> PanelModeContainers { get; set; }


        protected BasePanelGUIController(MultiPanelWindowGUIProfile<T> guiProfile, MultiPanelWindowActions<T> actions) : base(actions)
        {
            GUIProfile = guiProfile;
            Actions = actions;
        }

        public void InitializeGUI(MultiPanelWindowActions<T> actions, UndoRedoActions undoRedoActions,
            List<BasePanelModeContainer<T>> containers)
        {
            GUIPanelWindow.Initialize(actions, undoRedoActions, containers);
        }


        public void SetUndoEnabled(bool enable)
        {
            // Unity's overloaded bool check also treats a destroyed window as absent, so undo/redo
            // updates that arrive after DestroyGui are ignored.
            if (GUIPanelWindow)
                GUIPanelWindow.SetUndoEnabled(enable);
        }

        public void SetRedoEnabled(bool enable)
        {
            if (GUIPanelWindow)
                GUIPanelWindow.SetRedoEnabled(enable);
        }

        protected override ICalriNiaGUIElement InitializeGUI()
        {
            GUIPanelWindow = UnityEngine.Object.Instantiate(GUIProfile.GUIPrefab, AppUiTransform);
            GUIPanelWindow.transform.Translate(WindowPanelOffset);
            GUIPanelWindow.name = WindowName;
            MultiPanelWindowParent = GUIPanelWindow.transform;
            GUIPanelWindow.MultiPanelWindowModeChanged += GuiPanelWindow_MultiPanelWindowModeChanged;


            // The body is reported before the base initialization runs, so listeners receive the
            // transform while the window is still being created.
            OnBodyCreated(GUIPanelWindow.Body.transform);
            return InitializeGUI(GUIPanelWindow.gameObject);
        }

        private void OnBodyCreated(Transform trans)
        {
            Actions.BodyCreated.Invoke(this, trans);
        }

        protected override ICalriNiaGUIElement DestroyGui()
        {
            if (GUIPanelWindow)
            {
                var go = GUIPanelWindow.gameObject;
                // The field is cleared before the object is destroyed, so the guarded undo/redo
                // setters stop touching it at once.
                GUIPanelWindow = null;

                return DestroyGui(go);
            }

            return null;
        }

        public override void SetGUIEnabled(bool isEnabled)
        {
            base.SetGUIEnabled(isEnabled);
            // we need to know from other parts that the gui has been enabled/disabled
            Actions.SetGUIEnable.Invoke(this, isEnabled);
        }

        public virtual void UpdateHeaderContent(T currentMode)
        {
            // The cached containers are pushed again before the header index changes, so the
            // header is rebuilt from the stored list.
            GUIPanelWindow.UpdatePanelModeContainers(PanelModeContainers);
            GUIPanelWindow.UpdateHeaderContentIndex(currentMode);
        }
        public void UpdatePanelModeContainers(List<BasePanelModeContainer<T>> containers)
        {
            PanelModeContainers = containers;
            GUIPanelWindow.UpdatePanelModeContainers(containers);
        }

        public void SetMode(T mode)
        {
            GUIPanelWindow.SetMode(mode);
        }

        private void GuiPanelWindow_MultiPanelWindowModeChanged(object sender, T mode)
        {
            Actions.ModeChanged?.Invoke(sender, mode);
        }
    }
}
