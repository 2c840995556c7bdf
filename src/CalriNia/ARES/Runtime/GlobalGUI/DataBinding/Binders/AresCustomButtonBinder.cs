/*
 * Connects an MRTK Interactable on the same GameObject to an IAresCommand that data binding
 * delivers through the Command setter. Start finds the Interactable, binds Path to this
 * component's Command property and subscribes to clicks, and OnDestroy undoes both. Each frame,
 * once bound, Update raises OnSelected or OnDeselected from the command's IsEnabled flag and
 * copies CanExecute onto the button's enabled state. A click runs the command only when the
 * binding is bound and the command can execute.
 */
using Microsoft.MixedReality.Toolkit.UI;
using Peppermint.DataBinding;
using Peppermint.DataBinding.Internal;
using Sirenix.Utilities;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders
{
  public class AresCustomButtonBinder : MonoBehaviour
  {

    [SerializeField]
    private BindingPath BindingPath;
    /// <summary>
    /// Name of the property on this component that receives the bound source value, which is the
    /// Command setter below.
    /// </summary>
    private const string BINDING_PATH = "Command";
    public string Path
    {
      get
      {
        if (!BindingPath.SelectedPath.IsNullOrWhitespace())
          return this.BindingPath.SelectedPath;
        Debug.LogWarning(
          "NoBindingPath was defined in the Inspector the legacy string based Path is used. Please Change in Inspector on this Component",
          this);
        // After the warning, an empty path is returned, and CreateBinding still builds its binding
        // with it.
        return "";
      }
    }

    private Interactable _button;
    private Binding _binding;
    private IDataContext _dataContext;
    private IAresCommand _command;

    [FormerlySerializedAs("Selected")]
    public UnityEvent OnSelected;
    [FormerlySerializedAs("Deselected")]
    public UnityEvent OnDeselected;

    public IAresCommand Command
    {
      set
      {
        this._command = value;
      }
    }

    private void Start()
    {
      this._button = this.GetComponent<Interactable>();
      if (this._button == null)
      {
        Debug.LogError("Requires button component", this.gameObject);
      }
      else
      {
        this.CreateBinding();
        this._button.OnClick.AddListener(new UnityAction(this.Button_Clicked));
      }
    }

    private void OnDestroy()
    {
      if (this._button != null)
        this._button.OnClick.RemoveListener(new UnityAction(this.Button_Clicked));
      BindingUtility.RemoveBinding(this._binding, this._dataContext);
    }

    private void Update()
    {
      // Until a data context has bound and delivered a command, Update does nothing, so neither
      // event fires and the button state is left alone.
      if (this._binding == null || !this._binding.IsBound
          || this._command == null)
      {
        return;
      }

      // These events are raised on every frame while bound, not only when IsEnabled changes, so
      // listeners must tolerate repeated calls.
      if (this._command.IsEnabled)
        this.OnSelected?.Invoke();
      else
        this.OnDeselected?.Invoke();
      this.UpdateEnabledState();
    }


    private void UpdateEnabledState()
    {
      bool isEnabled = this._button.IsEnabled;
      bool canExecute = this._command.CanExecute();
      // The Interactable is only written when its state differs from CanExecute, so it is not
      // reassigned every frame.
      if (isEnabled == canExecute)
        return;
      this._button.IsEnabled = canExecute;
    }

    private void CreateBinding()
    {
      this._binding = new Binding(this.Path, this, BINDING_PATH);
      this._binding.SetFlags(Binding.ControlFlags.IgnoreSourceFilter);
      BindingUtility.AddBinding(this._binding, this.transform, out this._dataContext);
    }

    private void Button_Clicked()
    {
      if (!this._binding.IsBound || this._command == null || !this._command.CanExecute())
        return;
      // Setting IsEnabled before executing means the next Update raises OnSelected instead of
      // OnDeselected.
      this._command.IsEnabled = true;
      this._command.Execute();
    }
  }
}
