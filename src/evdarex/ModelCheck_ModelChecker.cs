/*
 * Runs model checks on the native side. A caller constructs a checker, passes a model, a
 * scene-graph element, a B-Rep representation or a poly representation to one of the Check
 * overloads, and then asks NumberOfErrors for the count at a given level. All checking state lives
 * in the native checker behind swigCPtr, which Dispose or the finalizer deletes once if this
 * wrapper owns it.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {

public class ModelCheck_ModelChecker : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelCheck_ModelChecker(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelCheck_ModelChecker obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelCheck_ModelChecker() {
    Dispose(false);
  }

  /// <summary>
  /// Suppressing finalization after an explicit dispose stops the finalizer from running
  /// Dispose(false) later.
  /// </summary>
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
        swigCMemOwn = false;
        EvdaRexCorePINVOKE.delete_ModelCheck_ModelChecker(swigCPtr);
      }
      swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelCheck_ModelChecker() : this(EvdaRexCorePINVOKE.new_ModelCheck_ModelChecker(), true) {
  }

  /// <summary>
  /// Any native error still pending after this call is rethrown here before the result is returned.
  /// </summary>
  public bool Check(ModelData_Model theModel) {
    bool ret = EvdaRexCorePINVOKE.ModelCheck_ModelChecker_Check__SWIG_0(swigCPtr, ModelData_Model.getCPtr(theModel));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool Check(ModelData_SceneGraphElement theElement) {
    bool ret = EvdaRexCorePINVOKE.ModelCheck_ModelChecker_Check__SWIG_1(swigCPtr, ModelData_SceneGraphElement.getCPtr(theElement));
    return ret;
  }

  public bool Check(ModelData_BRepRepresentation theRep) {
    bool ret = EvdaRexCorePINVOKE.ModelCheck_ModelChecker_Check__SWIG_2(swigCPtr, ModelData_BRepRepresentation.getCPtr(theRep));
    return ret;
  }

  public bool Check(ModelData_PolyRepresentation theRep) {
    bool ret = EvdaRexCorePINVOKE.ModelCheck_ModelChecker_Check__SWIG_3(swigCPtr, ModelData_PolyRepresentation.getCPtr(theRep));
    return ret;
  }

  public int NumberOfErrors(ModelCheck_ErrorLevel theLevel) {
    // The level enum is passed as its int value, so its members must match the native numbering.
    int ret = EvdaRexCorePINVOKE.ModelCheck_ModelChecker_NumberOfErrors(swigCPtr, (int)theLevel);
    return ret;
  }
}

}
