/*
 * Keeps an ARESCircularToggle's selected index in step with an IAresCommand that data binding
 * delivers through the Command setter. Start finds the toggle, binds the selected path to Command
 * and subscribes to the toggle's ValueChanged event. Each Update copies the command's Index into
 * CurrentSelectedToggleCounter and refreshes the toggle with SetToggleData. When the user changes
 * the toggle, Target_ValueChanged writes the new index into the command and executes it if
 * CanExecute allows.
 */
using CalriNia.ARES.GlobalGUI.Toggles;
using Peppermint.DataBinding;
using Peppermint.DataBinding.Internal;
using Sirenix.Utilities;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders
{
  public class CircularToggleBinder : MonoBehaviour
  {

    [SerializeField]
    private BindingPath BindingPath;

    private ARESCircularToggle _target;
    private Binding _binding;
    private IDataContext _dataContext;
    private IAresCommand _command;

    public IAresCommand Command
    {
      set
      {
        this._command = value;
      }
    }

    private void Start()
    {
      this._target = this.GetComponent<ARESCircularToggle>();
      if (this._target == null)
      {
        Debug.LogError("Require Dropdown Component", this.gameObject);
      }
      else
      {
        this.CreateBinding();
        this._target.ValueChanged += new System.Action<int>(this.Target_ValueChanged);
      }
    }

    private void OnDestroy()
    {
      this._target.ValueChanged -= Target_ValueChanged;
      BindingUtility.RemoveBinding(this._binding, this._dataContext);
    }
    private void Update()
    {
      // Relies on Start having created _binding, since only IsBound is checked here.
      if (!this._binding.IsBound
          || this._command == null)
      {
        return;
      }
      // The command's Index overrides the toggle every frame; a user change that CanExecute
      // rejects never reaches Index, so the toggle reverts on the next Update.
      this._target.CurrentSelectedToggleCounter = this._command.Index;
      this._target.SetToggleData();
    }

    private void CreateBinding()
    {
      // The selected path is used as is, with no fallback string and no blank check.
      string Path = this.BindingPath.SelectedPath;
      this._binding = new Binding(Path, this, "Command");
      this._binding.SetFlags(Binding.ControlFlags.IgnoreSourceFilter);
      BindingUtility.AddBinding(this._binding, this.transform, out this._dataContext);
    }

    private void Target_ValueChanged(int value)
    {
      if (!this._binding.IsBound
          || this._command == null)
      {
        return;
      }
      if (this._command.CanExecute())
      {
        // Index is set before Execute so the command runs with the newly chosen value.
        this._command.Index = value;
        this._command.Execute();
      }
    }
  }
}
