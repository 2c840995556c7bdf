/*
 * Connects an MRTK Interactable button to a command delivered through data binding. Start requires
 * a path and an Interactable, picks up an optional PressableButton, binds the path to the Command
 * setter and subscribes to OnClick. Every frame Update polls CanExecute and mirrors it into
 * IsEnabled and the PressableButton's enabled flag. A click runs the command only when the binding
 * is bound and CanExecute is true. OnDestroy unsubscribes and removes the binding.
 */
using Peppermint.DataBinding;
using Sirenix.Utilities;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using UnityEngine.Events;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders
{
    public class PressableButtonBinder : MonoBehaviour
    {
        [SerializeField] private string path;
        
        [SerializeField] BindingPath BindingPath;

        private Peppermint.DataBinding.ICommand _command;
        private Microsoft.MixedReality.Toolkit.UI.PressableButton _buttonPressable;
        private Microsoft.MixedReality.Toolkit.UI.Interactable _button;
        private Binding binding;
        private IDataContext dataContext;

        /// <summary>
        /// Prefers the path selected in the Inspector and falls back to the serialized legacy
        /// string.
        /// </summary>
        public string Path
        {
            get {
                if (!BindingPath.SelectedPath.IsNullOrWhitespace())
                {
                    return BindingPath.SelectedPath;
                }

                return path;
            }
        }

        public Peppermint.DataBinding.ICommand Command
        {
            set
            {
                _command = value;
            }
        }
        void Start()
        {
            // An empty path ends setup here, before any binding or click listener is created.
            if(string.IsNullOrEmpty(Path))
            {
                Debug.LogError("Binder Path Cant be empty", gameObject);
                return;
            }
            _button = GetComponent<Microsoft.MixedReality.Toolkit.UI.Interactable>();
            _buttonPressable = GetComponent<Microsoft.MixedReality.Toolkit.UI.PressableButton>();

            if(_button == null)
            {
                Debug.LogError("Require Button Component", gameObject);
                return;
            }
            CreateBinding();
            _button.OnClick.AddListener(OnButtonClick);
            if (BindingPath.SelectedPath.IsNullOrWhitespace())
            {
                Debug.LogWarning("NoBindingPath was defined in the Inspector the legacy string based Path is used. Please Change in Inspector on this Component; Name of GameObject " + transform.gameObject.name, this);
            }
        }
        void Update()
        {
            // Nothing happens until the binding is bound and a command has arrived through the
            // Command setter.
            if (binding == null || ! binding.IsBound || _command == null)
            {
                return;
            }
            bool newState = _command.CanExecute();

           
            // The components are written only when the state flips, so polling every frame doesn't
            // set them again and again.
            if (_button.IsEnabled != newState)
            {
                _button.IsEnabled = newState;
                if (_buttonPressable != null)
                {
                    _buttonPressable.enabled = newState;
                }
            }
        }
        void CreateBinding()
        {
            
            // Command is setter-only, so the binding can only push a command into this component.
            binding = new Binding(Path, this, nameof(Command));
            binding.SetFlags(Binding.ControlFlags.SetMethod);
            BindingUtility.AddBinding(binding, transform, ref dataContext);
           
        }
        private void OnButtonClick()
        {
            if (!binding.IsBound ||_command == null)
            {
                return;
            }
            // CanExecute is checked again at click time because the state may have changed since
            // the last Update.
            if (_command.CanExecute())
            {
                _command.Execute();
            }
        }
        private void OnDestroy()
        {
            // _button stays null when Start returned early, so the listener is removed only if it
            // could have been added.
            if (_button != null)
            {
                _button.OnClick.RemoveListener(OnButtonClick);
            }
            BindingUtility.RemoveBinding(binding, dataContext);
        }
    }
}
