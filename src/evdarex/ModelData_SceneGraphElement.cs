/*
 * Wraps native scene graph elements, adding appearance, property tables, PMI, configurations and
 * layer membership on top of ModelData_BaseObject. Accept checks the native type id against
 * Assembly, Instance and Part, rewraps this object through the matching Cast, and calls Accept on
 * that wrapper. Getters return new owning wrappers, or null for a zero pointer, except
 * Configurations, which always wraps. The nested LayerIterator steps through the element's layers
 * with native HasNext and Next calls.
 */
namespace evdarex {
using System;
using System.Runtime.InteropServices;

public class ModelData_SceneGraphElement : ModelData_BaseObject {
  private HandleRef swigCPtr;

  public ModelData_SceneGraphElement(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_SceneGraphElement_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_SceneGraphElement obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_SceneGraphElement(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// The type id is compared in the order Assembly, Instance, Part, and the first match decides
  /// which Cast builds the wrapper that receives the visitor.
  /// </summary>
  public virtual void Accept(ModelData_Model.ElementVisitor theVisitor) {
    ModelData_SceneGraphElement sge = null;

    /* cast the object to the most derived type */
    if (this.TypeId() == ModelData_Assembly.GetTypeId()) sge = ModelData_Assembly.Cast(this);
    else if (this.TypeId() == ModelData_Instance.GetTypeId()) sge = ModelData_Instance.Cast(this);
    else if (this.TypeId() == ModelData_Part.GetTypeId()) sge = ModelData_Part.Cast(this);

    sge.Accept(theVisitor);
  }

  /// <summary>
  /// Passing null sends a zero pointer through getCPtr.
  /// </summary>
  public void SetAppearance(ModelData_Appearance theAppearance) {
    EvdaRexCorePINVOKE.ModelData_SceneGraphElement_SetAppearance(swigCPtr, ModelData_Appearance.getCPtr(theAppearance));
  }

  /// <summary>
  /// Each call returns a new owning wrapper, or null when the native side returns a zero pointer.
  /// </summary>
  public evdarex.ModelData_Appearance Appearance() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_SceneGraphElement_Appearance(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new evdarex.ModelData_Appearance(cPtr, true);
  }

  public void AddProperties(ModelData_PropertyTable theProperties) {
    EvdaRexCorePINVOKE.ModelData_SceneGraphElement_AddProperties(swigCPtr, ModelData_PropertyTable.getCPtr(theProperties));
  }

  public evdarex.ModelData_PropertyTable Properties() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_SceneGraphElement_Properties(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new evdarex.ModelData_PropertyTable(cPtr, true);
  }

  public void AddPMI(ModelData_PMITable thePMI) {
    EvdaRexCorePINVOKE.ModelData_SceneGraphElement_AddPMI(swigCPtr, ModelData_PMITable.getCPtr(thePMI));
  }

  public evdarex.ModelData_PMITable PMI() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_SceneGraphElement_PMI(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new evdarex.ModelData_PMITable(cPtr, true);
  }

  public void AddConfigurations(ModelData_ConfigurationManager theConfigurations) {
    // Among the Add methods here, only this one rethrows a pending native exception.
    EvdaRexCorePINVOKE.ModelData_SceneGraphElement_AddConfigurations(swigCPtr, ModelData_ConfigurationManager.getCPtr(theConfigurations));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Always wraps the returned pointer, so unlike the other getters the result is never null.
  /// </summary>
  public ModelData_ConfigurationManager Configurations() {
    ModelData_ConfigurationManager ret = new ModelData_ConfigurationManager(EvdaRexCorePINVOKE.ModelData_SceneGraphElement_Configurations(swigCPtr), true);
    return ret;
  }

  public void AddToLayer(ModelData_Layer theLayer) {
    EvdaRexCorePINVOKE.ModelData_SceneGraphElement_AddToLayer(swigCPtr, ModelData_Layer.getCPtr(theLayer));
  }

  /// <summary>
  /// Owns a native iterator bound to one scene graph element; Dispose releases it without waiting
  /// for the finalizer.
  /// </summary>
  public class LayerIterator : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public LayerIterator(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_SceneGraphElement.LayerIterator obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~LayerIterator() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {
      lock(this) {
        if (swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_SceneGraphElement_LayerIterator(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    /// <summary>
    /// Builds the native iterator from theSGE's handle and takes ownership of it.
    /// </summary>
    public LayerIterator(ModelData_SceneGraphElement theSGE) : this(EvdaRexCorePINVOKE.new_ModelData_SceneGraphElement_LayerIterator(ModelData_SceneGraphElement.getCPtr(theSGE)), true) {
    }

    /// <summary>
    /// Call this before each Next to learn whether the native iterator has another layer.
    /// </summary>
    public bool HasNext() {
      bool ret = EvdaRexCorePINVOKE.ModelData_SceneGraphElement_LayerIterator_HasNext(swigCPtr);
      return ret;
    }

    /// <summary>
    /// Returns a new owning wrapper for the layer, or null when the native call yields a zero
    /// pointer.
    /// </summary>
    public evdarex.ModelData_Layer Next() {
      IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_SceneGraphElement_LayerIterator_Next(swigCPtr);
      return (cPtr == IntPtr.Zero) ? null : new evdarex.ModelData_Layer(cPtr, true);
    }
  }
}
}
