/*
 * Holds a native single-precision 2D point with float values. Coordinates are read and written,
 * and points compared within a tolerance, by passing the stored pointer to EvdaRexCorePINVOKE.
 * Ownership decided at construction controls whether Dispose or the finalizer deletes the native
 * object.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Point2df : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// Cleared before deletion so no later Dispose call deletes the same native object twice.
  /// </summary>
  protected bool swigCMemOwn;

  public ModelData_Point2df(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    // The HandleRef references this wrapper, so it stays alive while a native call using the
    // pointer is in progress.
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Point2df obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Point2df() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    // After explicit disposal the finalizer is not needed, because the handle has already been
    // zeroed.
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    // The finalizer and Dispose can race; the lock and the zero-handle check make the deletion run
    // at most once.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Point2df(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_Point2df() : this(EvdaRexCorePINVOKE.new_ModelData_Point2df__SWIG_0(), true) {
  }

  public ModelData_Point2df(float theV) : this(EvdaRexCorePINVOKE.new_ModelData_Point2df__SWIG_1(theV), true) {
  }

  public ModelData_Point2df(float theX, float theY) : this(EvdaRexCorePINVOKE.new_ModelData_Point2df__SWIG_2(theX, theY), true) {
  }

  public ModelData_Point2df(ModelData_XYf theXY) : this(EvdaRexCorePINVOKE.new_ModelData_Point2df__SWIG_3(ModelData_XYf.getCPtr(theXY)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point2df(ModelData_Point2df theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Point2df__SWIG_4(ModelData_Point2df.getCPtr(theOther)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public float Access(uint i) {
    float ret = EvdaRexCorePINVOKE.ModelData_Point2df_Access__SWIG_0(swigCPtr, i);
    return ret;
  }

  public float X() {
    float ret = EvdaRexCorePINVOKE.ModelData_Point2df_X__SWIG_0(swigCPtr);
    return ret;
  }

  public float Y() {
    float ret = EvdaRexCorePINVOKE.ModelData_Point2df_Y__SWIG_0(swigCPtr);
    return ret;
  }

  public void SetCoord(float theX, float theY) {
    EvdaRexCorePINVOKE.ModelData_Point2df_SetCoord(swigCPtr, theX, theY);
  }

  /// <summary>
  /// A null theOther is passed as a zero pointer, and whatever exception the native call recorded
  /// is rethrown by the check that follows.
  /// </summary>
  public bool IsEqual(ModelData_Point2df theOther, float theTolerance) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Point2df_IsEqual(swigCPtr, ModelData_Point2df.getCPtr(theOther), theTolerance);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void SetX(float theX) {
    EvdaRexCorePINVOKE.ModelData_Point2df_SetX(swigCPtr, theX);
  }

  public void SetY(float theY) {
    EvdaRexCorePINVOKE.ModelData_Point2df_SetY(swigCPtr, theY);
  }

}

}
