/*
 * Base for a window whose panels switch between the modes of an enum T, with undo and redo buttons
 * and up to two headers, circular and flat, that show one tab per mode container. Initialize
 * stores the containers, binds the buttons to the undo and redo actions and sets up each header.
 * Later calls keep the headers' tab lists and selected tab in step with the containers, and
 * SetMode selects a tab and raises MultiPanelWindowModeChanged. Tab positions match container
 * positions, so a mode's tab index is its index in the container list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.GlobalGUI.HeaderTabs;
using CalriNia.ARES.Systems.UserActionsHistory;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;

namespace CalriNia.ARES.GlobalGUI.MultiPanelWindow
{
    public abstract class MultiPanelWindowGUIElement<T> : CalriNiaGUIElement where T : Enum
    {
        #region Fields

        [SerializeField]
        protected CalriNiaAction UndoButton;
        [SerializeField]
        protected CalriNiaAction RedoButton;

        [SerializeField]
        private GameObject _body;

        [SerializeField]
        private CircularHeader _circularHeader;

        [SerializeField]
        protected FlatHeader _flatHeader;

        private List<BasePanelModeContainer<T>> _containers;

        #endregion

        #region Properties

        public event EventHandler<T> MultiPanelWindowModeChanged;
        
        /// <summary>
        /// Protected so derived windows can raise the event. It does nothing when no handler is
        /// subscribed.
        /// </summary>
        protected void OnMultiPanelWindowModeChanged(T mode)
        {
            MultiPanelWindowModeChanged?.Invoke(this, mode);
        }

        public GameObject Body => _body;

        protected List<BasePanelModeContainer<T>> Containers { get => _containers; set => _containers = value; }

        #endregion

        #region PublicMethods

        public virtual void Initialize(MultiPanelWindowActions<T> actions,
            UndoRedoActions undoRedoActions,
            List<BasePanelModeContainer<T>> containers)
        {
            // Must be stored before the headers are set up, because InitializeHeader builds the
            // tabs from Containers.
            _containers = containers;
            UndoButton.SetAction(undoRedoActions.Undo);
            RedoButton.SetAction(undoRedoActions.Redo);
            
            // Passed by ref so that a header found among the children is written back into the
            // field and used by later updates.
            InitializeHeader(ref _circularHeader);
            InitializeHeader(ref _flatHeader);
        }

        public void SetUndoEnabled(bool enable)
        {
            UndoButton.SetEnabledState(enable);
        }

        public void SetRedoEnabled(bool enable)
        {
            RedoButton.SetEnabledState(enable);
        }

        public virtual void UpdateHeaderContentIndex(T currentMode)
        {
            UpdateIndex(_circularHeader, currentMode);
            UpdateIndex(_flatHeader, currentMode);
        }

        public virtual void UpdatePanelModeContainers(List<BasePanelModeContainer<T>> containers)
        {
            UpdateHeader(_circularHeader, containers);
            UpdateHeader(_flatHeader, containers);
        }

        public void SetMode(T mode)
        {
            // FindIndex yields -1 when no container has this mode. The event is raised either way,
            // and only the circular header is selected here.
            var targetModeIndex = _containers.FindIndex(c => c.Mode.Equals(mode));
            if (_circularHeader != null)
            {
                _circularHeader.SetTabSelected(targetModeIndex, true);
            }
            OnMultiPanelWindowModeChanged(mode);
        }

        #endregion PublicMethods

        #region PrivateMethods

        private void UpdateHeader<THeader>(THeader header, List<BasePanelModeContainer<T>> containers) where THeader : ICalriNiaGUIHeader
        {
            if (header == null)
            {
                return;
            }
            
            // Replaces the tab list with one tab per container, in container order, before the
            // header redraws.
            header.HeaderProfile.HeaderTabs = containers.Select(container => container.HeaderTabContent).ToList();
            header.UpdateHeader();
        }
        
        private void UpdateIndex<THeader>(THeader header, T currentMode) where THeader : ICalriNiaGUIHeader
        {
            if (header == null)
            {
                return;
            }
            
            // Find the index of the mode in the containers
            var targetModeIndex = _containers.FindIndex(c => c.Mode.Equals(currentMode));
            // Successful find is zero or greater, otherwise it is -1
            header.SetTabSelected(targetModeIndex, false);
        }
        
        protected virtual void InitializeHeader<THeader>(ref THeader header) where THeader : ICalriNiaGUIHeader
        {
            // Check if header is not assigned in the inspector or header's prefab is not set in the search
            // Try to search in the children of the object that this monobehaviour is attached
            if (header == null)
            {
                // A null field falls back to the first matching component on this object or its
                // children. If none is found, this header is skipped.
                header = GetComponentInChildren<THeader>();
                if (header == null)
                {
                    return;
                }
            }

            // Instantiate a copy of the searchable header profile
            var tmpHeader = Instantiate(header.HeaderProfile);
            
            // Create a Header Content
            tmpHeader.HeaderTabs = Containers.Select(container => container.HeaderTabContent).ToList();
            
            // Change the specified header profile set in the inspector with the copy
            if (tmpHeader)
            {
                header.HeaderProfile = tmpHeader;
            }

            // Runs whether or not the copy replaced the profile.
            header.Initialize();
        }

        #endregion
    }
}
