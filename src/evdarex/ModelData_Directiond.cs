/*
 * Wraps a native 3D direction with double coordinates and serves as the base of the direction
 * type. Reverse and Rotate change this object, while Reversed, Rotated and Crossed return new
 * wrappers that own their native results. Calls that take another wrapped object check for a
 * pending native exception afterwards and rethrow it. Calls that take only numbers, or no
 * arguments, do not. Disposal deletes the native object only when this wrapper owns it.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Directiond : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_Directiond(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Directiond obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Directiond() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Derived wrappers override this method: they delete their own pointer and clear swigCMemOwn
  /// before calling here, so the native object is deleted once.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Directiond(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_Directiond() : this(EvdaRexCorePINVOKE.new_ModelData_Directiond__SWIG_0(), true) {
  }

  public ModelData_Directiond(double theV) : this(EvdaRexCorePINVOKE.new_ModelData_Directiond__SWIG_1(theV), true) {
  }

  public ModelData_Directiond(double theX, double theY, double theZ) : this(EvdaRexCorePINVOKE.new_ModelData_Directiond__SWIG_2(theX, theY, theZ), true) {
  }

  /// <summary>
  /// The index goes to native code unchanged; no range check happens in this wrapper.
  /// </summary>
  public double Access(uint i) {
    double ret = EvdaRexCorePINVOKE.ModelData_Directiond_Access__SWIG_0(swigCPtr, i);
    return ret;
  }

  public double X() {
    double ret = EvdaRexCorePINVOKE.ModelData_Directiond_X__SWIG_0(swigCPtr);
    return ret;
  }

  public double Y() {
    double ret = EvdaRexCorePINVOKE.ModelData_Directiond_Y__SWIG_0(swigCPtr);
    return ret;
  }

  public double Z() {
    double ret = EvdaRexCorePINVOKE.ModelData_Directiond_Z__SWIG_0(swigCPtr);
    return ret;
  }

  public void Reverse() {
    EvdaRexCorePINVOKE.ModelData_Directiond_Reverse(swigCPtr);
  }

  /// <summary>
  /// Returns a new owning wrapper; this direction is not changed.
  /// </summary>
  public ModelData_Directiond Reversed() {
    ModelData_Directiond ret = new ModelData_Directiond(EvdaRexCorePINVOKE.ModelData_Directiond_Reversed(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// theTolerance is passed through unchanged, and a null theOther becomes a zero handle via
  /// getCPtr.
  /// </summary>
  public bool IsParallel(ModelData_Directiond theOther, double theTolerance) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Directiond_IsParallel(swigCPtr, ModelData_Directiond.getCPtr(theOther), theTolerance);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public double Dot(ModelData_Directiond theOther) {
    double ret = EvdaRexCorePINVOKE.ModelData_Directiond_Dot(swigCPtr, ModelData_Directiond.getCPtr(theOther));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The result is a new owning wrapper of this base type, not a derived direction, even when
  /// called on one.
  /// </summary>
  public ModelData_Directiond Crossed(ModelData_Directiond theOther) {
    ModelData_Directiond ret = new ModelData_Directiond(EvdaRexCorePINVOKE.ModelData_Directiond_Crossed(swigCPtr, ModelData_Directiond.getCPtr(theOther)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Rotates this object in place about the axis by theAngle; Rotated below gives a rotated copy
  /// instead.
  /// </summary>
  public void Rotate(ModelData_Axis1Placement theAxis, double theAngle) {
    EvdaRexCorePINVOKE.ModelData_Directiond_Rotate(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Directiond Rotated(ModelData_Axis1Placement theAxis, double theAngle) {
    ModelData_Directiond ret = new ModelData_Directiond(EvdaRexCorePINVOKE.ModelData_Directiond_Rotated(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Each setter writes one coordinate directly, with no pending-exception check.
  /// </summary>
  public void SetX(double theX) {
    EvdaRexCorePINVOKE.ModelData_Directiond_SetX(swigCPtr, theX);
  }

  public void SetY(double theY) {
    EvdaRexCorePINVOKE.ModelData_Directiond_SetY(swigCPtr, theY);
  }

  public void SetZ(double theZ) {
    EvdaRexCorePINVOKE.ModelData_Directiond_SetZ(swigCPtr, theZ);
  }

}

}
