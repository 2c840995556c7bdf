/*
 * Binds a Unity UI Toggle's isOn to a bound property and can gate its interactable state on a
 * command. Start finds the Toggle, binds the property path directly to the Toggle's isOn, and
 * binds the optional command path to the CanExecuteCommand setter. It then subscribes to
 * onValueChanged so that user changes are pushed back to the source. Every frame Update polls
 * CanExecute and mirrors the result into interactable.
 */
using UnityEngine;
using Peppermint.DataBinding;
using UnityEngine.UI;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders
{
    public class SpaceUnityToggleBinder : MonoBehaviour
    {
        private Toggle _targetToggle;
        [field: SerializeField]
        public BindingPath BoolPropertyPath { get; set; }
        
        [field: SerializeField]
        public BindingPath OptionalCanExecutePath { get; set; }

        private Binding _propertyBinding;
        private Binding _canExecuteBinding;
        private IDataContext _dataContext;

        public CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Commands.ICanExecuteCommand CanExecuteCommand
        {
            set
            {
                _canExecuteCommand = value;
            }
        }

        private CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Commands.ICanExecuteCommand _canExecuteCommand;

        void Start()
        {

            _targetToggle = GetComponent<Toggle>();

            if (_targetToggle == null)
            {
                Debug.LogError("Require Toggle Component", this.gameObject);
                return;
            }

            CreateBinding();

            _targetToggle.onValueChanged.AddListener(OnToggleValueChanged);
        }

       

        void OnDestroy()
        {
            _targetToggle.onValueChanged.RemoveListener(OnToggleValueChanged);
            BindingUtility.RemoveBinding(_propertyBinding, _dataContext);
            // The command binding is removed only when a command was delivered through
            // CanExecuteCommand.
            if (_canExecuteCommand != null)
            {
                BindingUtility.RemoveBinding(_canExecuteBinding, _dataContext);
            }
            
        }
        void Update()
        {
            TryUpdateToggleInteractableState();
        }
        void CreateBinding()
        {
            // This binding targets the Toggle component itself and reaches its isOn property by
            // name, not through this binder.
            _propertyBinding = new Binding(BoolPropertyPath.SelectedPath, _targetToggle, "isOn");
            BindingUtility.AddBinding(_propertyBinding, transform, ref _dataContext);

            // Without a command path, _canExecuteBinding stays null and the toggle's interactable
            // state is never changed.
            if (!string.IsNullOrEmpty(OptionalCanExecutePath.SelectedPath))
            {
                _canExecuteBinding = new Binding(OptionalCanExecutePath.SelectedPath, this, nameof(CanExecuteCommand));
                _canExecuteBinding.SetFlags(Binding.ControlFlags.SetMethod);
                BindingUtility.AddBinding(_canExecuteBinding, transform, ref _dataContext);
            }
        }
        private void OnToggleValueChanged(bool value)
        {
            // onValueChanged also fires when isOn changes from code, and UpdateSource is called
            // only while the binding is bound.
            if (_propertyBinding.IsBound)
            {
                _propertyBinding.UpdateSource();
            }
        }
        private void TryUpdateToggleInteractableState()
        {
            if(_canExecuteBinding == null || ! _canExecuteBinding.IsBound || _canExecuteCommand == null)
            {
                return;
            }
            var currentState = _targetToggle.interactable;
            var newState = _canExecuteCommand.CanExecute();
            // interactable is written only when the state differs, so the per-frame poll doesn't
            // set it again and again.
            if(currentState != newState)
            {
                _targetToggle.interactable = newState;
            }
        }

    }
}
