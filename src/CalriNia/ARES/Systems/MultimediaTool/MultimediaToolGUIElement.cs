using System;
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.GlobalGUI.MultiPanelWindow;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.GlobalGUI.ScrollableLists.Tests;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using Object = UnityEngine.Object;

namespace CalriNia.ARES.Systems.MultimediaTool
{
    /// <summary>
    /// Represents the GUI element containing necessary UIs for the Multimedia Tool.
    /// </summary>
    public class MultimediaToolGUIElement : BasePanelGUIElement
    {
        #region INITIALIZATION

        /// <summary>
        /// Initializes the Multimedia Tool GUI element with the specified actions.
        /// </summary>
        /// <param name="actions">The Multimedia panel GUI actions.</param>
        public void Initialize(MultimediaPanelGUIActions actions)
        {
            _actions = actions;
            // Subscribe to button click events
            _loadFileButton.OnClick.AddListener(()=>_actions.OpenFileBrowser?.Invoke(this));
            // Both delete-all listeners run on one click: this one tells the mediator to destroy
            // the players, and the next clears the rows here.
            _deleteAllButton.OnClick.AddListener(()=>_actions.DeleteAllMedia?.Invoke());
            _deleteAllButton.OnClick.AddListener(DeleteAllButtons);
            // Order matters: the mediator reads index 0 as the media spawn anchor and index 1 as
            // the file browser anchor.
            var anchors = new List<Transform>();
            anchors.Add(_mediaAnchorTransform);
            anchors.Add(_browserAnchorTransform);
            _actions.InitBrowserAnchor?.Invoke( anchors);
            // Create callbacks for the scrollable list
            _list.ListItemActionContainer = new MultimediaToolGUIActionContainer()
            {
                OpenMedia = MultimediaButtonGUIAction_OnOpenClicked,
                CloseMedia = MultimediaButtonGUIAction_OnCloseClicked,
                DeleteMedia = MultimediaButtonGUIAction_OnDeleteClicked
            };

            // Subscribe to list events
            _list.VerticalScrolled += List_VerticalScroll;
            // Subscribed so the list can raise the event; no per-item setup is done here.
            _list.ListItemInstantiatedEvent += List_ItemInstantiated;
        }

        /// <summary>
        /// Event handler for when a list item is instantiated.
        /// </summary>
        private void List_ItemInstantiated(object sender, ListItemInstantiatedEventArgs e)
        {
        }

        /// <summary>
        /// Event handler for vertical scrolling in the list.
        /// </summary>
        private void List_VerticalScroll(object sender, VerticalScrollUpdateIDEventArgs e)
        {
            // Update the scrollable list with new items
            var nextUpdatedItems = _currentListElements.GetRange(e.NewTopID, _list.TargetItemCount - 1);
            // NewTopID + TargetItemCount - 1 must not exceed the element count, or GetRange
            // throws. For example, with 5 target items and top ID 3, items 3 to 6 are read.
            _list.UpdateListItems(nextUpdatedItems.ToObjectList(), e.NewTopID, _currentListElements.Count);
        }

        #endregion
        #region PUBLIC_FUNCTIONS

        /// <summary>
        /// Initializes the containers with the given list of multimedia item data.
        /// </summary>
        /// <param name="currentMultimediaToolItemsList">The list of multimedia item data to initialize the containers with.</param>
        public void InitializeContainers(List<MultimediaItemData> currentMultimediaToolItemsList)
        {
            // Delete-all is enabled only for a non-empty list; a null list also keeps the previous
            // elements.
            _deleteAllButton.IsEnabled = currentMultimediaToolItemsList != null && currentMultimediaToolItemsList.Count != 0;
            if(currentMultimediaToolItemsList == null)
                return;
            // ToList makes a separate list, so the Add and Remove calls in this class never touch
            // the caller's list.
            _currentListElements = currentMultimediaToolItemsList.ToList();
            // Update the scrollable list with the new elements
            _list.UpdateListItems(_currentListElements.ToObjectList(), 0, _currentListElements.Count);
        }
        /// <summary>
        /// Spawns a new button with the specified multimedia item data.
        /// </summary>
        /// <param name="sentMultimediaListItem">The multimedia item data for the new button.</param>
        public void SpawnNewButton(MultimediaItemData sentMultimediaListItem)
        {
            // Until InitializeContainers has received a non-null list, new buttons are ignored.
            if(_currentListElements == null)
                return;
            // Add the new item to the current items list
            _currentListElements.Add(sentMultimediaListItem);

            // Update the scrollable list with the new items
            _list.UpdateListItems(_currentListElements.ToObjectList(), 0, _currentListElements.Count);
            _deleteAllButton.IsEnabled = _currentListElements != null &&  _currentListElements.Count != 0;
        }
        #endregion
        #region INTERNAL_FUNCTIONS

        /// <summary>
        /// Called when the object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            // Unsubscribe to all buttons 
            _loadFileButton.OnClick.RemoveAllListeners();
            _deleteAllButton.OnClick.RemoveAllListeners();
            base.OnDestroy();
        }

        private void DeleteAllButtons()
        {
            // Only this view's copy is cleared; the mediator clears its own list through the
            // DeleteAllMedia listener.
            _currentListElements.Clear();

            // Update the scrollable list with the new items
            _list.UpdateListItems(_currentListElements.ToObjectList(), 0, _currentListElements.Count);
            _deleteAllButton.IsEnabled = _currentListElements != null &&  _currentListElements.Count != 0;
        }

        #endregion
        #region CALLBACKS

        private void MultimediaButtonGUIAction_OnDeleteClicked(MultimediaItemData itemData)
        {
            // The mediator is told first, while the item is still in this list; Remove then drops
            // only the first matching reference.
            _actions.DeleteMedia?.Invoke(itemData);
            _currentListElements.Remove(itemData);

            _list.UpdateListItems(_currentListElements.ToObjectList(), 0, _currentListElements.Count);
            _deleteAllButton.IsEnabled = _currentListElements != null &&  _currentListElements.Count != 0;
        }

        private void MultimediaButtonGUIAction_OnOpenClicked(MultimediaItemData itemData)
        {
            _actions.OpenMedia?.Invoke(itemData);
        }
        private void MultimediaButtonGUIAction_OnCloseClicked(MultimediaItemData itemData)
        {
            _actions.CloseMedia?.Invoke(itemData);
        }

        #endregion
        #region SERIALIZED_FIELDS

        // The button for loading files
        [SerializeField] private Interactable _loadFileButton;
        [SerializeField] private Interactable _deleteAllButton;

        // The Anchors for spawning and validating the media file
        [SerializeField] private Transform _mediaAnchorTransform;
        [SerializeField] private Transform _browserAnchorTransform;

        // The scrollable list
        [SerializeField] private AresScrollableList _list;

        #endregion
        #region PRIVATE_FIELDS

        private List<MultimediaItemData> _currentListElements;
        private MultimediaPanelGUIActions _actions;

        #endregion
    }
}
