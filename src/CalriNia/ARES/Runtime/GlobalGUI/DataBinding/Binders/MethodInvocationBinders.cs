/*
 * Binder components that forward a bound view-model value to UnityEvents configured in the
 * Inspector. BoolMethodInvocationBinder binds Path to IsEnabled, and each value invokes
 * targetMethods with it, inverted when inverse is set, and inverse_targetMethods with the
 * opposite. GenericMethodInvocationBinder<T> binds Path to Target and invokes targetMethods with
 * each value, optionally passing it through a custom converter first. The three empty subclasses
 * close T to concrete types, since Unity components cannot be added with an open generic type.
 */
using CalriNia.ARES.Systems.Hierarchy;
using Peppermint.DataBinding;
using Peppermint.DataBinding.Internal;
using Sirenix.Utilities;
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders
{
  [Binder]
  public class BoolMethodInvocationBinder : MonoBehaviour
  {
    [SerializeField]
    private string path;

    [SerializeField]
    private BindingPath BindingPath;

    public string Path
    {
      get
      {
        if (!BindingPath.SelectedPath.IsNullOrWhitespace())
          return this.BindingPath.SelectedPath;
        return this.path;
      }
    }
    public bool inverse = false;
    public UnityEvent<bool> targetMethods;
    public UnityEvent<bool> inverse_targetMethods;

    private IBinding binding;
    private IDataContext dataContext;

    public bool IsEnabled
    {
      set
      {
        // Example: with inverse set and a bound false, targetMethods receives true and
        // inverse_targetMethods receives false.
        var targetactive = this.inverse ? !value : value;
        // Both events fire on every write, including repeats of the same value, because there is
        // no change check.
        this.targetMethods.Invoke(targetactive);
        this.inverse_targetMethods.Invoke(!targetactive);
      }
    }

    private void Start()
    {
      CreateBinding();
      // This check runs after CreateBinding, so it reports the path that was actually bound.
      if (BindingPath.SelectedPath.IsNullOrWhitespace())
        Debug.LogWarning(
          "NoBindingPath was defined in the Inspector the legacy string based Path is used. Please Change in Inspector on this Component; Name of GameObject " + this.transform.gameObject.name,
          this);
    }

    private void OnDestroy() => BindingUtility.RemoveBinding(this.binding, this.dataContext);

    private void CreateBinding()
    {
      this.binding = new Binding(this.Path, this, nameof (IsEnabled));
      BindingUtility.AddBinding(this.binding, this.transform, out this.dataContext);
    }
  }

  [Binder]
  public class GenericMethodInvocationBinder<T> : MonoBehaviour
  {
    [SerializeField]
    private string path;

    [SerializeField]
    private BindingPath BindingPath;

    public string Path
    {
      get
      {
        if (!BindingPath.SelectedPath.IsNullOrWhitespace())
          return this.BindingPath.SelectedPath;
        return this.path;
      }
    }

    /// <summary>
    /// Optional; when it is assigned, values go through it before reaching Target.
    /// </summary>
    [SerializeField]
    protected AbstractValueConverter _converter;

    public UnityEvent<T> targetMethods;

    private IBinding binding;
    private IDataContext dataContext;

    public T Target
    {
      // Every bound value is passed on unchanged, and there is no change check.
      set => this.targetMethods.Invoke(value);
    }

    private void Start()
    {
      CreateBinding();
      if (BindingPath.SelectedPath.IsNullOrWhitespace())
        Debug.LogWarning(
          "NoBindingPath was defined in the Inspector the legacy string based Path is used. Please Change in Inspector on this Component; Name of GameObject " + this.transform.gameObject.name,
          this);
    }

    private void OnDestroy() => BindingUtility.RemoveBinding(this.binding, this.dataContext);

    private void CreateBinding()
    {
      try
      {
        // With a converter the binding is one-way with Custom conversion; without one, the
        // three-argument constructor's defaults apply.
        this.binding = !(this._converter == null) ? new Binding(this.Path, this, "Target", Binding.BindingMode.OneWay, Binding.ConversionMode.Custom, this._converter) : new Binding(this.Path, this, "Target");
        BindingUtility.AddBinding(this.binding, this.transform, out this.dataContext);
      }
      catch (Exception ex)
      {
        // A failure while building or registering the binding is logged with the object's name
        // instead of stopping Start, which goes on to the path warning.
        Debug.LogError(string.Format("Failed to create a binding on \"{0}\":\n{1}", this.name, ex));
      }
    }
  }

  /// <summary>
  /// Closes T to string, so the component can be added in the Inspector.
  /// </summary>
  public class StringMethodInvocationBinder : GenericMethodInvocationBinder<string>
  {
  }

  /// <summary>
  /// Closes T to Transform, so the component can be added in the Inspector.
  /// </summary>
  public class TransformInvocationBinder : GenericMethodInvocationBinder<Transform>
  {

  }

  /// <summary>
  /// Closes T to TabHeaderIndexStatePair, so the component can be added in the Inspector.
  /// </summary>
  public class TabHeaderIndexStateMethodInvocationBinder : GenericMethodInvocationBinder<TabHeaderIndexStatePair>
  {

  }
}
