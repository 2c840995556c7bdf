/*
 * Routes clicks on an MRTK Interactable, used as a toggle, to a BoolDelegateCommand that data
 * binding delivers through the BoolCommand setter. Awake finds the Interactable and an optional
 * PressableButton, binds Path to BoolCommand and subscribes to OnClick. Each Update copies the
 * command's CanExecute onto the Interactable's IsEnabled and the PressableButton's enabled flag. A
 * click calls ExecuteBool with the Interactable's IsToggled value when the command can execute,
 * and OnDestroy removes the listener and the binding.
 */
using Microsoft.MixedReality.Toolkit.UI;
using Peppermint.DataBinding;
using Peppermint.DataBinding.Internal;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders
{
  public class BoolCommandToggleBinder : MonoBehaviour
  {
    [SerializeField]
    [FormerlySerializedAs("BindingPath")]
    private BindingPath _bindingPath;
    private Interactable targetInteractable;
    private PressableButton buttonPressable;
    private Binding valueBinding;
    private IDataContext dataContext;
    private Binding binding;

    public string Path
    {
      get
      {
        if (!_bindingPath.SelectedPath.IsNullOrWhitespace())
          return this._bindingPath.SelectedPath;
        // With no selected path an empty string is returned; this class has no other path string
        // to fall back to.
        return "";
      }
    }

    private BoolDelegateCommand _boolCommand;

    public BoolDelegateCommand BoolCommand
    {
      set
      {
        this._boolCommand = value;
      }
    }

    /// <summary>
    /// Binding in Awake rather than Start registers it before other components' Start methods run.
    /// </summary>
    private void Awake()
    {
      this.targetInteractable = this.GetComponent<Interactable>();
      this.buttonPressable = this.GetComponent<PressableButton>();
      if (this.targetInteractable == null)
      {
        Debug.LogError("Require Dropdown Component", this.gameObject);
      }
      else
      {
        this.CreateBinding();
        this.targetInteractable.OnClick.AddListener(new UnityAction(this.OnButtonClicked));
        // This warning comes after CreateBinding has already bound with the possibly empty path.
        if (_bindingPath.SelectedPath.IsNullOrWhitespace())
          Debug.LogWarning(
            "NoBindingPath was defined in the Inspector the legacy string based Path is used. Please Change in Inspector on this Component; Name of GameObject " + this.transform.gameObject.name,
            this);
      }
    }


    private void Update()
    {
      if (this.binding == null || !this.binding.IsBound
          || this._boolCommand == null)
      {
        return;
      }
      bool isEnabled = this.targetInteractable.IsEnabled;
      bool canExecute = this._boolCommand.CanExecute();
      // Both components are only written when the Interactable's enabled state differs from
      // CanExecute, so neither is reassigned every frame.
      if (isEnabled == canExecute)
        return;
      this.targetInteractable.IsEnabled = canExecute;
      if (this.buttonPressable != null)
        this.buttonPressable.enabled = canExecute;
    }

    private void OnDestroy()
    {
      this.targetInteractable.OnClick.RemoveListener(new UnityAction(this.OnButtonClicked));
      BindingUtility.RemoveBinding(this.binding, this.dataContext);
    }

    private void OnButtonClicked()
    {
      // Clicks before the command is bound are ignored.
      if (!this.binding.IsBound || this._boolCommand == null)
        return;
      // The argument is whatever IsToggled holds when OnClick fires; for example, an Interactable
      // reading toggled on yields ExecuteBool(true).
      if (this._boolCommand.CanExecute())
        this._boolCommand.ExecuteBool(this.targetInteractable.IsToggled);
    }

    private void CreateBinding()
    {
      this.binding = new Binding(this.Path, this, "BoolCommand");
      this.binding.SetFlags(Binding.ControlFlags.IgnoreSourceFilter);
      BindingUtility.AddBinding(this.binding, this.transform, out this.dataContext);
    }
  }
}
