/*
 * Wraps a native assembly node of the scene graph as a managed ModelData_SceneGraphElement
 * subclass, holding its own handle to the native object next to the upcast handle given to the
 * base class. Instances are added through the AddInstance overloads, removed with RemoveInstance
 * and counted with NumberOfInstances, each by passing swigCPtr to EvdaRexCorePINVOKE. Accept walks
 * the children through ModelData_Model.ElementIterator, so a visitor receives an enter/leave pair
 * around each assembly's subtree. Where a native call is followed by a SWIGPendingException check,
 * any exception left pending there is rethrown in managed code.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Assembly : ModelData_SceneGraphElement {
  /// <summary>
  /// Handle to the native assembly itself; the base constructor is given the pointer returned by
  /// ModelData_Assembly_SWIGUpcast instead, so the two handles need not hold the same address.
  /// </summary>
  private HandleRef swigCPtr;
  
  public ModelData_Assembly(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Assembly_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Returns a zero handle for null, so passing a null assembly hands the native side a null
  /// pointer rather than throwing here.
  /// </summary>
  public new static HandleRef getCPtr(ModelData_Assembly obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// swigCMemOwn, inherited from the base, is cleared before the native delete so a repeated call
  /// cannot delete twice, and the handle is zeroed so later calls skip the block; base.Dispose runs
  /// every time, inside the same lock.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Assembly(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Children are visited only when VisitEnter returns true, but VisitLeave runs either way, so a
  /// visitor can prune a subtree and still see its leave event. For an assembly holding two parts
  /// the order is VisitEnter(assembly), Accept on each part, then VisitLeave(assembly).
  /// </summary>
  public override void Accept(ModelData_Model.ElementVisitor theVisitor) { 
    if(theVisitor.VisitEnter(this)) {
      ModelData_Model.ElementIterator instances = new ModelData_Model.ElementIterator(this);
      while(instances.HasNext()) {
        instances.Next().Accept(theVisitor); 
      }
    }
    theVisitor.VisitLeave(this); 
  }

  /// <summary>
  /// Reached only from the parameterless constructor; the initialized argument selects this native
  /// overload, and the resulting pointer is owned by the new wrapper.
  /// </summary>
  private ModelData_Assembly(ModelData_BaseObject.initialized arg0) : this(EvdaRexCorePINVOKE.new_ModelData_Assembly__SWIG_0(ModelData_BaseObject.initialized.getCPtr(arg0)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Assembly(Base_UTF16String theName) : this(EvdaRexCorePINVOKE.new_ModelData_Assembly__SWIG_1(Base_UTF16String.getCPtr(theName)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public static new int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_Assembly_GetTypeId();
    return ret;
  }

  /// <summary>
  /// A zero pointer from the native call becomes null; otherwise the returned instance wrapper is
  /// created with its owning flag set.
  /// </summary>
  public ModelData_Instance AddInstance(ModelData_SceneGraphElement theElement, Base_UTF16String theInstanceName) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Assembly_AddInstance__SWIG_0(swigCPtr, ModelData_SceneGraphElement.getCPtr(theElement), Base_UTF16String.getCPtr(theInstanceName));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Instance(cPtr, true);
  }

  public ModelData_Instance AddInstance(ModelData_SceneGraphElement theElement) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Assembly_AddInstance__SWIG_1(swigCPtr, ModelData_SceneGraphElement.getCPtr(theElement));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Instance(cPtr, true);
  }

  public ModelData_Instance AddInstance(ModelData_SceneGraphElement theElement, ModelData_Transformation theTransformation, Base_UTF16String theInstanceName) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Assembly_AddInstance__SWIG_2(swigCPtr, ModelData_SceneGraphElement.getCPtr(theElement), ModelData_Transformation.getCPtr(theTransformation), Base_UTF16String.getCPtr(theInstanceName));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Instance(cPtr, true);
  }

  public ModelData_Instance AddInstance(ModelData_SceneGraphElement theElement, ModelData_Transformation theTransformation) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Assembly_AddInstance__SWIG_3(swigCPtr, ModelData_SceneGraphElement.getCPtr(theElement), ModelData_Transformation.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Instance(cPtr, true);
  }

  /// <summary>
  /// Attaches an instance the caller already has instead of creating one, so nothing is returned.
  /// </summary>
  public void AddInstance(ModelData_Instance theInstance) {
    EvdaRexCorePINVOKE.ModelData_Assembly_AddInstance__SWIG_4(swigCPtr, ModelData_Instance.getCPtr(theInstance));
  }

  public bool RemoveInstance(ModelData_Instance theInstance) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Assembly_RemoveInstance(swigCPtr, ModelData_Instance.getCPtr(theInstance));
    return ret;
  }

  public uint NumberOfInstances() {
    uint ret = EvdaRexCorePINVOKE.ModelData_Assembly_NumberOfInstances(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Yields null when the native cast returns a zero pointer; a non-null result is a new wrapper
  /// with its owning flag set, separate from theBase.
  /// </summary>
  public new static ModelData_Assembly Cast(ModelData_SceneGraphElement theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Assembly_Cast(ModelData_SceneGraphElement.getCPtr(theBase));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Assembly(cPtr, true);
  }

  /// <summary>
  /// Delegates to the private constructor with a fresh initialized marker.
  /// </summary>
  public ModelData_Assembly() : this(new ModelData_BaseObject.initialized()) {
  }
}

}
