/*
 * Binds a view-model value to the IsInteractable property of an InteractableEnabler on the same
 * GameObject. Start finds the component, creates the binding, applies the current IsInteractable
 * value and warns when the legacy path string is in use. OnDestroy removes the binding.
 */
using CalriNia.ARES.Runtime.GlobalGUI.GUIElements;
using Peppermint.DataBinding;
using Peppermint.DataBinding.Internal;
using Sirenix.Utilities;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders
{
  public class InteractableEnablerBinder : MonoBehaviour
  {
    [SerializeField]
    [FormerlySerializedAs("valuePath")]
    private string path;
    [SerializeField]
    private BindingPath BindingPath;

    public string Path
    {
      // A non-blank Inspector BindingPath wins, and otherwise the legacy serialized path string is
      // used.
      get
      {
        if (!BindingPath.SelectedPath.IsNullOrWhitespace())
          return this.BindingPath.SelectedPath;
        return this.path;
      }
    }
    private InteractableEnabler target;
    private Binding valueBinding;
    private IDataContext dataContext;

    private void Start()
    {
      this.target = this.GetComponent<InteractableEnabler>();
      if (this.target == null)
      {
        Debug.LogError("Require Dropdown Component", this.gameObject);
      }
      else
      {
        this.CreateBinding();
        // This check runs after the binding is created, so the warning reports the path that was
        // actually used.
        if (BindingPath.SelectedPath.IsNullOrWhitespace())
          Debug.LogWarning(
            "NoBindingPath was defined in the Inspector the legacy string based Path is used. Please Change in Inspector on this Component; Name of GameObject " + this.transform.gameObject.name,
            this);
      }
    }

    private void CreateBinding()
    {
      this.valueBinding = new Binding(this.Path, this.target, "IsInteractable");
      BindingUtility.AddBinding(this.valueBinding, this.transform, out this.dataContext);
      // Applies IsInteractable's current value right after binding, so the interactables match it
      // immediately, whether the binding has set it or it still holds its previous value.
      this.target.EnableInteractables(this.target.IsInteractable);
    }

    private void OnDestroy()
      => BindingUtility.RemoveBinding(this.valueBinding, this.dataContext);
  }
}
