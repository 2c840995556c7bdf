/*
 * Start gets the CalriNiaSlider on the same GameObject, creates a single binding from Path to its
 * SliderValue property, and registers it as a one-item list with the nearest data context. It then
 * subscribes to OnValueChanged, and each value change pushes the slider's value to the source
 * through UpdateSource. OnDestroy removes the listener and the binding list, but only when a
 * slider was found.
 */
using CalriNia.ARES.GlobalGUI.Slider;
using Peppermint.DataBinding;
using Peppermint.DataBinding.Internal;
using Sirenix.Utilities;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders
{
  /// <summary>
  /// Pushes CalriNiaSlider changes back to the view-model property at Path. The binding targets the
  /// slider's SliderValue property.
  /// </summary>
  public class AresSliderBinder : MonoBehaviour
  {

    [SerializeField]
    [FormerlySerializedAs("valuePath")]
    private string path;
    [SerializeField]
    private BindingPath BindingPath;


    public string Path
    {
      // An Inspector BindingPath with a non-blank selection wins, and otherwise the legacy
      // serialized path string is used.
      get
      {
        if (!BindingPath.SelectedPath.IsNullOrWhitespace())
          return this.BindingPath.SelectedPath;
        return this.path;
      }
    }

    private CalriNiaSlider target;
    private Binding valueBinding;
    private List<IBinding> bindingList;

    private IDataContext dataContext;

    private void Start()
    {
      this.target = this.GetComponent<CalriNiaSlider>();
      if (this.target == null)
      {
        Debug.LogError("Require Slider Component", this.gameObject);
      }
      else
      {
        this.CreateBinding();
        this.target.OnValueChanged.AddListener(new UnityAction<float>(this.OnSliderValueChanged));
      }
    }

    private void OnDestroy()
    {
      // With no slider, Start created no binding, so there is nothing to unsubscribe or remove.
      if (this.target == null)
        return;
      this.target.OnValueChanged.RemoveListener(new UnityAction<float>(this.OnSliderValueChanged));
      BindingUtility.RemoveBinding(this.bindingList, this.dataContext);
    }

    private void CreateBinding()
    {
      this.bindingList = new List<IBinding>();
      this.valueBinding = new Binding(this.Path, this.target, "SliderValue");
      this.bindingList.Add(this.valueBinding);
      BindingUtility.AddBinding(this.bindingList, this.transform, out this.dataContext);
    }

    private void OnSliderValueChanged(float value)
    {
      // Slider changes made before a data context has bound the source are dropped rather than
      // queued.
      if (!this.valueBinding.IsBound)
        return;
      this.valueBinding.UpdateSource();
    }
  }
}
