/*
 * Shows or hides two lists of GameObjects from a bound bool. Awake binds the selected path to the
 * AreTargetsActive setter, and each value written is inverted when inverse is set, after which
 * _targetObjects are set active to the result and _inverseTargets to its opposite. Without a
 * selected path no binding is made and only a warning is logged, and OnDestroy removes the binding
 * only if one exists.
 */
using Peppermint.DataBinding;
using Peppermint.DataBinding.Internal;
using Sirenix.Utilities;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders
{
  [Binder]
  public class BoolElementActivator : MonoBehaviour
  {
    [SerializeField]
    [FormerlySerializedAs("BindingPath")]
    private BindingPath _bindingPath;
    [Tooltip("Inverts the value that is received by this binder. Essentially, the Target Objects and Inverse Targets will be swapped.")]
    public bool inverse = false;
    [Tooltip("Objects to activate, when the flag is true, and deactivate, when it is false.")]
    [SerializeField]
    private List<GameObject> _targetObjects;
    [Tooltip("Objects to deactivate, when the flag is true, and activate, when it is false.")]
    [SerializeField]
    public List<GameObject> _inverseTargets;

    /// <summary>
    /// Stays false while Awake runs CreateBinding, so a value delivered during binding is applied
    /// even when it equals the default false.
    /// </summary>
    private bool _isInitialized;
    private IBinding _binding;
    private IDataContext _dataContext;


    private bool _areTargetsActive = false;


    public bool AreTargetsActive
    {
      set
      {
        // Example: with inverse set, a bound true becomes false, so target objects are deactivated
        // and inverse targets activated.
        var targetactive = this.inverse ? !value : value;
        //only do stuff if the value was changed, or it is the first time the activator is set.
        if (targetactive == this._areTargetsActive && this._isInitialized)
            return;
        this._areTargetsActive = targetactive;
        this._targetObjects?.ForEach(go => go.SetActive(targetactive));
        // A null list is skipped by the null-conditional call, so either list may be left
        // unassigned.
        this._inverseTargets?.ForEach(go => go.SetActive(!targetactive));
      }
    }

    private void Awake()
    {
      CreateBinding();
      // A false value first arriving after Awake matches _areTargetsActive's default and is
      // ignored, leaving the objects in their scene state.
      _isInitialized = true;
    }

    private void OnDestroy()
    {
      if (_binding is not null) BindingUtility.RemoveBinding(_binding, _dataContext);
    }

    private void CreateBinding()
    {
      // Only null or empty paths are rejected here; a whitespace-only path still reaches the
      // Binding constructor.
      if (string.IsNullOrEmpty(_bindingPath.SelectedPath))
      {
        Debug.LogWarning($"NoBindingPath was defined in the Inspector! Please change in Inspector on this Component; Name of GameObject {transform.gameObject.name}", this);
        return;
      }
      _binding = new Binding(_bindingPath.SelectedPath, this, nameof(AreTargetsActive));
      BindingUtility.AddBinding(_binding, transform, out _dataContext);
    }
  }
}
