/*
 * Owns or borrows a native double-precision 2D point and exposes its coordinates, setters and
 * tolerance comparison by passing the stored pointer to EvdaRexCorePINVOKE. Dispose and the
 * finalizer share cleanup through the virtual Dispose(bool), which ModelData_Point2d overrides.
 * Calls taking another wrapper test for a pending native exception afterwards.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Point2dd : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper must delete the native object; a subclass clears it so deletion happens
  /// once.
  /// </summary>
  protected bool swigCMemOwn;

  public ModelData_Point2dd(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    // HandleRef keeps this wrapper reachable for the length of each P/Invoke call, so the
    // finalizer cannot free the object mid-call.
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Point2dd obj) {
    // A null wrapper maps to a zero pointer, which is what the native side then receives.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Point2dd() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    // The lock serializes explicit disposal with the finalizer. A zeroed handle makes repeated
    // calls do nothing, and a non-owning wrapper just drops its pointer.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Point2dd(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_Point2dd() : this(EvdaRexCorePINVOKE.new_ModelData_Point2dd__SWIG_0(), true) {
  }

  public ModelData_Point2dd(double theV) : this(EvdaRexCorePINVOKE.new_ModelData_Point2dd__SWIG_1(theV), true) {
  }

  public ModelData_Point2dd(double theX, double theY) : this(EvdaRexCorePINVOKE.new_ModelData_Point2dd__SWIG_2(theX, theY), true) {
  }

  public ModelData_Point2dd(ModelData_XYd theXY) : this(EvdaRexCorePINVOKE.new_ModelData_Point2dd__SWIG_3(ModelData_XYd.getCPtr(theXY)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point2dd(ModelData_Point2dd theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Point2dd__SWIG_4(ModelData_Point2dd.getCPtr(theOther)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The index goes to native code without a managed range check, and no pending exception test
  /// follows.
  /// </summary>
  public double Access(uint i) {
    double ret = EvdaRexCorePINVOKE.ModelData_Point2dd_Access__SWIG_0(swigCPtr, i);
    return ret;
  }

  public double X() {
    double ret = EvdaRexCorePINVOKE.ModelData_Point2dd_X__SWIG_0(swigCPtr);
    return ret;
  }

  public double Y() {
    double ret = EvdaRexCorePINVOKE.ModelData_Point2dd_Y__SWIG_0(swigCPtr);
    return ret;
  }

  public void SetCoord(double theX, double theY) {
    EvdaRexCorePINVOKE.ModelData_Point2dd_SetCoord(swigCPtr, theX, theY);
  }

  public bool IsEqual(ModelData_Point2dd theOther, double theTolerance) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Point2dd_IsEqual(swigCPtr, ModelData_Point2dd.getCPtr(theOther), theTolerance);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void SetX(double theX) {
    EvdaRexCorePINVOKE.ModelData_Point2dd_SetX(swigCPtr, theX);
  }

  public void SetY(double theY) {
    EvdaRexCorePINVOKE.ModelData_Point2dd_SetY(swigCPtr, theY);
  }

}

}
