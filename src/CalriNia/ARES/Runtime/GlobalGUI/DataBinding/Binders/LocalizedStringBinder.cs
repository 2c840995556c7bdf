/*
 * Sets the StringReference of a LocalizeStringEvent from a bound LocalizedString value. Start
 * finds the LocalizeStringEvent on this GameObject or its children, including inactive ones, then
 * binds Path to this component's LocalizedString setter. OnDestroy removes the binding.
 */
using Peppermint.DataBinding;
using Peppermint.DataBinding.Internal;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders
{
  /// <summary>
  /// GetComponentInChildren checks this GameObject before its children, so the required component
  /// is normally the one found.
  /// </summary>
  [RequireComponent(typeof(LocalizeStringEvent))]
  public class LocalizedStringBinder : MonoBehaviour
  {

    [SerializeField]
    private BindingPath _bindingPath;

    private LocalizeStringEvent _target;
    private IBinding _binding;
    private IDataContext _dataContext;

    public string Path
    {
      get
      {
        if (!_bindingPath.SelectedPath.IsNullOrWhitespace())
          return this._bindingPath.SelectedPath;
        // An unselected path yields an empty string, and CreateBinding still uses it.
        return "";
      }
    }

    /// <summary>
    /// The property is typed object and cast on assignment, so a bound value of another type throws
    /// an InvalidCastException.
    /// </summary>
    public object LocalizedString
    {
      set
      {
        // A null value is ignored, so the previous string reference stays in place.
        if (value == null)
          return;
        this._target.StringReference = (UnityEngine.Localization.LocalizedString) value;
      }
    }

    private void Start()
    {
      // Passing true includes inactive children in the search.
      this._target = this.GetComponentInChildren<LocalizeStringEvent>(true);
      if (this._target == null)
      {
        Debug.LogError("Requires a Localized String component", this.gameObject);
      }
      else
      {
        this.CreateBinding();
        if (_bindingPath.SelectedPath.IsNullOrWhitespace())
          Debug.LogWarning(
            "NoBindingPath was defined in the Inspector the legacy string based Path is used. Please add a View Model and Path; Name of GameObject " + this.transform.gameObject.name,
            this);
      }
    }

    private void CreateBinding()
    {
      this._binding = new Binding(this.Path, this, "LocalizedString");
      BindingUtility.AddBinding(this._binding, this.transform, out this._dataContext);
    }
    private void OnDestroy()
    => BindingUtility.RemoveBinding(this._binding, this._dataContext);
  }
}
