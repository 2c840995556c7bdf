/*
 * A rename dialog. Awake binds the confirm and cancel actions to callbacks that raise
 * OnRenameSceneConfirmed, passing the input field's current text, or OnRenameSceneCancelled.
 * Callers prefill the field with SetText and show or hide the dialog with SetActive. Once
 * Initialize has run, each disable clears the field.
 */
using System;
using CalriNia.VeldeLin.Core.GUI;
using CalriNia.VeldeLin.Definitions.UserInterface;
using TMPro;
using UnityEngine;

namespace CalriNia.ARES.Systems.SceneManagement
{
    public class RenameSceneNotification : CalriNiaGUIElement
    {
        #region Properties

        public event Action<string> OnRenameSceneConfirmed;
        public event Action OnRenameSceneCancelled;

        #endregion

        #region Serialized Fields

        [SerializeField] private CalriNiaAction _confirmRename;
        [SerializeField] private CalriNiaAction _cancelRename;

        [SerializeField] private TMP_InputField _sceneNameInputField;

        #endregion
        
        private bool _isInitialized;

        #region Unity Methods

        private void Awake()
        {
            _confirmRename.SetAction(ConfirmRename);
            _cancelRename.SetAction(CancelRename);
        }

        public void SetText(string text)
        {
            _sceneNameInputField.text = text;
        }

        #endregion

        #region Callbacks

        private void CancelRename()
        {
            OnRenameSceneCancelled?.Invoke();
        }

        private void ConfirmRename()
        {
            // Subscribers get the field's text unchanged; nothing here trims it or checks for an
            // empty string.
            OnRenameSceneConfirmed?.Invoke(_sceneNameInputField.text);
            
        }

        #endregion
        
        private void OnDisable()
        {
            // Before Initialize has been called, disabling keeps whatever text the field holds.
            if (_isInitialized)
            {
                _sceneNameInputField.text = "";
            }
        }

        public void Initialize()
        {
            _isInitialized = true;
        }

        public void SetActive(bool value)
        {
            gameObject.SetActive(value);
        }
    }
}
