/*
 * Keeps an MRTK Interactable's IsToggled in two-way sync with a view-model property and reports
 * toggle changes through the _stateChanged UnityEvent. Start creates a two-way binding on the
 * Interactable's IsToggled, then raises _stateChanged with the initial state and records it. Every
 * LateUpdate, SyncState compares IsToggled with the recorded value, and on a difference it records
 * the new state, raises the event and pushes it to the source. OnEnable and OnDisable can also
 * push the current state when DoUpdateSourceOnEnabledStateChanged is set, and OnDisable can first
 * yield with Task.Yield when DoAsyncDisabling is set.
 */
using CalriNia.ARES.Runtime.GlobalGUI.Receivers;
using Microsoft.MixedReality.Toolkit.UI;
using Peppermint.DataBinding;
using Peppermint.DataBinding.Internal;
using Sirenix.Utilities;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders
{
  public class AresToggleBinder : MonoBehaviour
  {

    [field: SerializeField]
    [field: Tooltip(
      "Will (attempt to) update the Source when enabling, disabling or being destroyed to ensure a proper sync to the IsToggled state")]
    public bool DoUpdateSourceOnEnabledStateChanged { get; set; }
    [field: SerializeField]
    [field: Tooltip("Helps to update a proper state when being disabled.")]
    public bool DoAsyncDisabling { get; set; } = false;

    [SerializeField]
    private UnityEvent<bool> _stateChanged;
    /// <summary>
    /// Last toggle state that was reported, so the event and the source update fire only on a real
    /// change.
    /// </summary>
    private bool _lastRegisteredToggleState;
    [SerializeField]
    [FormerlySerializedAs("BindingPath")]
    private BindingPath _bindingPath;

    private SpaceInteractableToggleReceiver _toggleReceiver;
    private bool _hasAddedToggleReceiver = false;

    private Interactable _target;
    private Binding _binding;
    private IDataContext _dataContext;

    public BindingPath BindingPath
    {
      set
      {
        this._bindingPath = value;
      }
    }

    public string Path
    {
      get
      {
        if (!_bindingPath.SelectedPath.IsNullOrWhitespace())
          return this._bindingPath.SelectedPath;

        Debug.LogError(
          string.Format("Missing Binding Path for {0}",
          this.gameObject));
        // The empty path is still passed to the binding by CreateBinding, and Start then also logs
        // a warning.
        return string.Empty;
      }
    }

    private void Start()
    {
      this._target = this.GetComponent<Interactable>();
      if (this._target == null)
      {
        Debug.LogError("GameObject \"" + this.name + "\" requires an Interactable component.", this.gameObject);
      }
      else
      {
        this.CreateBinding();
        if (_bindingPath.SelectedPath.IsNullOrWhitespace())
          Debug.LogWarning("No Binding Path was defined for the Component '" + this.GetType().Name + "' on GameObject \"" + this.name + "\"..", this.gameObject);
        // Listeners get the starting state once even if the toggle never changes afterwards.
        this._stateChanged?.Invoke(this._target.IsToggled);
        this._lastRegisteredToggleState = this._target.IsToggled;
      }
    }

    private void LateUpdate()
      => this.SyncState();

    private void OnEnable()
    {
      // On the first enable OnEnable runs before Start, so _binding is still null and nothing is
      // pushed; only later re-enables push the state.
      if (this._binding == null || !this._binding.IsBound || !this.DoUpdateSourceOnEnabledStateChanged)
        return;
      this.UpdateBindingSource();
    }

    private async void OnDisable()
    {
      if (this.DoUpdateSourceOnEnabledStateChanged)
      {
        // With DoAsyncDisabling, the source update and the SyncState call run only when execution
        // resumes after Task.Yield, not during the OnDisable call itself.
        if (this.DoAsyncDisabling)
          await Task.Yield();
        this.UpdateBindingSource();
      }

      // LateUpdate stops while disabled, so this catches a toggle change made since the last frame
      // before syncing halts.
      this.SyncState();
    }

    private void OnDestroy()
      => BindingUtility.RemoveBinding(this._binding, this._dataContext);


    private void SyncState()
    {
      if (this._binding == null || !this._binding.IsBound)
        return;
      // Example: recorded false and the user toggles on, so true is recorded, _stateChanged(true)
      // fires and the source receives true; on the next frame both match and nothing happens.
      if (this._target.IsToggled != this._lastRegisteredToggleState)
      {
        this._lastRegisteredToggleState = this._target.IsToggled;
        this._stateChanged?.Invoke(this._target.IsToggled);
        this.UpdateBindingSource();
      }
    }

    private void CreateBinding()
    {
      this._binding = new Binding(this.Path, this._target, "IsToggled", Binding.BindingMode.TwoWay);
      BindingUtility.AddBinding(this._binding, this.transform, out this._dataContext);
    }

    private void UpdateBindingSource()
    {
      if (this._binding == null || !this._binding.IsBound)
        return;
      this._binding.UpdateSource();
    }

    /// <summary>
    /// Unlike UpdateBindingSource, this has no null or IsBound check, so it requires Start to have
    /// created the binding.
    /// </summary>
    public void ForceUpdateBindingSource()
      => this._binding.UpdateSource();
  }
}
