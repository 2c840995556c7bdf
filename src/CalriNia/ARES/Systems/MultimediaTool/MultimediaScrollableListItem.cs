using System;
using CalriNia.ARES.GlobalGUI.ScrollableLists;
using CalriNia.ARES.GlobalGUI.ScrollableLists.Tests;
using CalriNia.VeldeLin.Definitions.UserInterface;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace CalriNia.ARES.Systems.MultimediaTool
{
    /// <summary>
    /// Represents a multimedia scrollable list item implementation.
    /// </summary>
    public class MultimediaScrollableListItem : BaseScrollableList_Item
    {
        /// <summary>
        /// Gets or sets the value of the multimedia item data.
        /// </summary>
        public override object Value
        {
            // Any value that is not a MultimediaItemData makes the cast throw
            // InvalidCastException; null passes through and leaves the item without data.
            get => _value;
            set => _value = (MultimediaItemData)value;
        }

        /// <summary>
        /// Gets or sets the action container for the list item.
        /// </summary>
        public override CalriNiaScrollableListActionsContainer ListItemActionContainer
        {
            get => _listToolGUIActions;
            // The container must be a MultimediaToolGUIActionContainer or the cast throws; the
            // button callbacks below read its three actions.
            set => _listToolGUIActions = (MultimediaToolGUIActionContainer)value;
        }

        
        #region UNITY

        /// <summary>
        /// The buttons are wired once, in Start, so every later click goes through the container
        /// that is assigned at that moment.
        /// </summary>
        private void Start()
        {
            // Subscribe to button press events
            _openMediaButton.SetAction(OnOpenButtonClicked);
            _closeMediaButton.SetAction(OnCloseButtonClicked);
            _deleteMediaButton.SetAction(OnDeleteButtonClicked);
        }
/// <summary>
/// Refreshes the scale of the list item.
/// </summary>
public override void RefreshScale()
{

}
        /// <summary>
        /// Callback invoked when the GameObject becomes enabled and active.
        /// </summary>
        private void OnEnable()
        {
            // The player may have been opened or closed while this row was disabled, so the
            // buttons are resynced each time it becomes active.
            SetButton();
        }

        #endregion
        #region PUBLIC_FUNCTIONS

        /// <summary>
        /// Updates the multimedia list item with new data.
        /// </summary>
        public override void UpdateItem()
        {
            // Check if the data is still valid
            if (Value == null)
            {
                Debug.LogError($"Multimedia Button Received Data Are Empty Or null");
                return;
            }

            // Get the data from the list and update the visuals
            if (Value == null )
            {
                return;
            }

            // The mediator calls SetButton through this reference, so a data item can only refresh
            // its row after UpdateItem has run for it.
            _value.ButtonReference = this;
            // Change text
            _mediaNameText.text = _value.Name;

            // Change image
            switch (_value.Type)
            {
                case MultimediaItemData.MediaType.Video:
                    _mediaIcon.sprite = _videoMediaSprite;
                    break;
                case MultimediaItemData.MediaType.Pdf:
                    _mediaIcon.sprite = _pdfMediaSprite;
                    break;
                case MultimediaItemData.MediaType.Image:
                    _mediaIcon.sprite = _imageMediaSprite;
                    break;
                default:
                    // Only Video, Pdf and Image have an icon; any other type throws and the
                    // buttons below are not updated.
                    throw new ArgumentOutOfRangeException();
            }
            // Show the close or open button depending on whether the media player is active
           
            var action = _value.CurrentMediaPlayer != null && _value.CurrentMediaPlayer.gameObject.activeSelf;
            // activeSelf ignores the parents, so a player counts as open even when a parent is
            // hidden; Close and Open are never shown together.
            _closeMediaButton.gameObject.SetActive(action);
            _openMediaButton.gameObject.SetActive(!action);

        }
        #endregion
        #region INTERNAL_FUNCTIONS
        /// <summary>
        /// Sets the button visibility based on the multimedia player's current state.
        /// </summary>
        public void SetButton()
        {
            // Before any data is assigned there is no player state to reflect, so the buttons keep
            // their prefab state.
            if (_value == null)
                return;
            var action = _value.CurrentMediaPlayer != null && _value.CurrentMediaPlayer.gameObject.activeSelf;
            _closeMediaButton.gameObject.SetActive(action);
            _openMediaButton.gameObject.SetActive(!action);
        }

        // Closes the multimedia player, with an option to delete it
        private void CloseMediaPlayer(bool isDelete)
        {
            // With no spawned player there is nothing to close or delete, and the buttons are left
            // unchanged.
            if (_value.CurrentMediaPlayer == null)
                return;
            if (isDelete == true)
            {
                // The player GameObject must carry a MultimediaPlayerBasePanelGUI component,
                // otherwise GetComponent returns null and this call throws.
                _value.CurrentMediaPlayer.GetComponent<MultimediaPlayerBasePanelGUI>().Delete();

            }
            else
            {
                _value.CurrentMediaPlayer.GetComponent<MultimediaPlayerBasePanelGUI>().Close();
            }
            SetButton();
        }
        #endregion
        #region CALLBACKS

        /// <summary>
        /// Callback invoked when the open button is clicked.
        /// </summary>
        private void OnOpenButtonClicked()
        {
            _listToolGUIActions.OpenMedia?.Invoke(_value);
        }

        /// <summary>
        /// Action called to close the currently open multimedia player
        /// </summary>
        public void OnCloseButtonClicked()
        {
            // The player is closed before listeners are notified, so anything they read from it,
            // such as its active state, already reflects the close.
            CloseMediaPlayer(false);
            _listToolGUIActions.CloseMedia?.Invoke(_value);
        }

        /// <summary>
        /// Callback invoked when the delete button is clicked.
        /// </summary>
        private void OnDeleteButtonClicked()
        {
            // The player is deleted before the list and the mediator are told, matching the close
            // order above.
            CloseMediaPlayer(true);
            _listToolGUIActions.DeleteMedia?.Invoke(_value);
        }

        #endregion
        #region SERIALIZED_FIELDS

        // Multimedia player and button references
        [SerializeField] private TMP_Text _mediaNameText;
        [SerializeField] private Image _mediaIcon;
        [SerializeField] private CalriNiaAction _closeMediaButton;
        [SerializeField] private CalriNiaAction _deleteMediaButton;
        [SerializeField] private CalriNiaAction _openMediaButton;
        [SerializeField] private Sprite _videoMediaSprite;
        [SerializeField] private Sprite _pdfMediaSprite;
        [SerializeField] private Sprite _imageMediaSprite;

        // Multimedia data
        private MultimediaItemData _value;

        // Action container for the list item
        private MultimediaToolGUIActionContainer _listToolGUIActions;
        #endregion
    }
}
