/*
 * Wraps a native 3D direction with single-precision coordinates and mirrors the double version.
 * Constructors, accessors, Dot, tolerance and setters use float, but Rotate and Rotated still take
 * a double angle. Mutating methods change this object, while Reversed, Rotated and Crossed return
 * new wrappers that own their native results. Only calls that take another wrapped object check
 * for and rethrow a pending native exception.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Directionf : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_Directionf(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Directionf obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Directionf() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Runs under a lock on this object. The flag is cleared before the native delete and the handle
  /// is then zeroed, so the finalizer or a later Dispose finds nothing left to do.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Directionf(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_Directionf() : this(EvdaRexCorePINVOKE.new_ModelData_Directionf__SWIG_0(), true) {
  }

  public ModelData_Directionf(float theV) : this(EvdaRexCorePINVOKE.new_ModelData_Directionf__SWIG_1(theV), true) {
  }

  public ModelData_Directionf(float theX, float theY, float theZ) : this(EvdaRexCorePINVOKE.new_ModelData_Directionf__SWIG_2(theX, theY, theZ), true) {
  }

  /// <summary>
  /// The index goes to native code unchanged; this wrapper checks no range.
  /// </summary>
  public float Access(uint i) {
    float ret = EvdaRexCorePINVOKE.ModelData_Directionf_Access__SWIG_0(swigCPtr, i);
    return ret;
  }

  public float X() {
    float ret = EvdaRexCorePINVOKE.ModelData_Directionf_X__SWIG_0(swigCPtr);
    return ret;
  }

  public float Y() {
    float ret = EvdaRexCorePINVOKE.ModelData_Directionf_Y__SWIG_0(swigCPtr);
    return ret;
  }

  public float Z() {
    float ret = EvdaRexCorePINVOKE.ModelData_Directionf_Z__SWIG_0(swigCPtr);
    return ret;
  }

  public void Reverse() {
    EvdaRexCorePINVOKE.ModelData_Directionf_Reverse(swigCPtr);
  }

  public ModelData_Directionf Reversed() {
    ModelData_Directionf ret = new ModelData_Directionf(EvdaRexCorePINVOKE.ModelData_Directionf_Reversed(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// The tolerance is a float here, unlike the double tolerance of the double-precision direction.
  /// </summary>
  public bool IsParallel(ModelData_Directionf theOther, float theTolerance) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Directionf_IsParallel(swigCPtr, ModelData_Directionf.getCPtr(theOther), theTolerance);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// A native error from this call is recorded as pending and rethrown before the value is
  /// returned.
  /// </summary>
  public float Dot(ModelData_Directionf theOther) {
    float ret = EvdaRexCorePINVOKE.ModelData_Directionf_Dot(swigCPtr, ModelData_Directionf.getCPtr(theOther));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public ModelData_Directionf Crossed(ModelData_Directionf theOther) {
    ModelData_Directionf ret = new ModelData_Directionf(EvdaRexCorePINVOKE.ModelData_Directionf_Crossed(swigCPtr, ModelData_Directionf.getCPtr(theOther)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Uses the same axis placement type as the double version, and the angle stays double even
  /// though the coordinates are float.
  /// </summary>
  public void Rotate(ModelData_Axis1Placement theAxis, double theAngle) {
    EvdaRexCorePINVOKE.ModelData_Directionf_Rotate(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The copy wrapper is built before the pending check. On error, the exception is thrown, the
  /// wrapper is left unreferenced, and the finalizer releases it.
  /// </summary>
  public ModelData_Directionf Rotated(ModelData_Axis1Placement theAxis, double theAngle) {
    ModelData_Directionf ret = new ModelData_Directionf(EvdaRexCorePINVOKE.ModelData_Directionf_Rotated(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Each setter writes one float coordinate, with no pending-exception check.
  /// </summary>
  public void SetX(float theX) {
    EvdaRexCorePINVOKE.ModelData_Directionf_SetX(swigCPtr, theX);
  }

  public void SetY(float theY) {
    EvdaRexCorePINVOKE.ModelData_Directionf_SetY(swigCPtr, theY);
  }

  public void SetZ(float theZ) {
    EvdaRexCorePINVOKE.ModelData_Directionf_SetZ(swigCPtr, theZ);
  }

}

}
