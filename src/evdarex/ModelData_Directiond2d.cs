/*
 * Wraps a native 2D direction with double coordinates and is the base of the 2D direction type.
 * Reverse, Rotate, SetX and SetY change this object, while Reversed, Rotated and Crossed return
 * new wrappers that own their results. Only calls that take another wrapped direction check for a
 * pending native exception after returning.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Directiond2d : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_Directiond2d(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Directiond2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Directiond2d() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The ownership flag is protected so that a derived wrapper can clear it after deleting its own
  /// pointer. That keeps this method from deleting the object a second time.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Directiond2d(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_Directiond2d() : this(EvdaRexCorePINVOKE.new_ModelData_Directiond2d__SWIG_0(), true) {
  }

  public ModelData_Directiond2d(double theV) : this(EvdaRexCorePINVOKE.new_ModelData_Directiond2d__SWIG_1(theV), true) {
  }

  public ModelData_Directiond2d(double theX, double theY) : this(EvdaRexCorePINVOKE.new_ModelData_Directiond2d__SWIG_2(theX, theY), true) {
  }

  /// <summary>
  /// The index is passed to native code without a range check in this wrapper.
  /// </summary>
  public double Access(uint i) {
    double ret = EvdaRexCorePINVOKE.ModelData_Directiond2d_Access__SWIG_0(swigCPtr, i);
    return ret;
  }

  public double X() {
    double ret = EvdaRexCorePINVOKE.ModelData_Directiond2d_X__SWIG_0(swigCPtr);
    return ret;
  }

  public double Y() {
    double ret = EvdaRexCorePINVOKE.ModelData_Directiond2d_Y__SWIG_0(swigCPtr);
    return ret;
  }

  public void Reverse() {
    EvdaRexCorePINVOKE.ModelData_Directiond2d_Reverse(swigCPtr);
  }

  public ModelData_Directiond2d Reversed() {
    ModelData_Directiond2d ret = new ModelData_Directiond2d(EvdaRexCorePINVOKE.ModelData_Directiond2d_Reversed(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// theOther is converted with getCPtr, so null is sent as a zero handle, and any native error is
  /// rethrown after the call.
  /// </summary>
  public bool IsParallel(ModelData_Directiond2d theOther, double theTolerance) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Directiond2d_IsParallel(swigCPtr, ModelData_Directiond2d.getCPtr(theOther), theTolerance);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public double Dot(ModelData_Directiond2d theOther) {
    double ret = EvdaRexCorePINVOKE.ModelData_Directiond2d_Dot(swigCPtr, ModelData_Directiond2d.getCPtr(theOther));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The result is wrapped as an owned 2D direction of this base type.
  /// </summary>
  public ModelData_Directiond2d Crossed(ModelData_Directiond2d theOther) {
    ModelData_Directiond2d ret = new ModelData_Directiond2d(EvdaRexCorePINVOKE.ModelData_Directiond2d_Crossed(swigCPtr, ModelData_Directiond2d.getCPtr(theOther)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Unlike the 3D version, rotation takes only an angle, with no axis and no pending-exception
  /// check.
  /// </summary>
  public void Rotate(double theAngle) {
    EvdaRexCorePINVOKE.ModelData_Directiond2d_Rotate(swigCPtr, theAngle);
  }

  /// <summary>
  /// Returns a rotated copy as a new owning wrapper, leaving this direction as it was.
  /// </summary>
  public ModelData_Directiond2d Rotated(double theAngle) {
    ModelData_Directiond2d ret = new ModelData_Directiond2d(EvdaRexCorePINVOKE.ModelData_Directiond2d_Rotated(swigCPtr, theAngle), true);
    return ret;
  }

  public void SetX(double theX) {
    EvdaRexCorePINVOKE.ModelData_Directiond2d_SetX(swigCPtr, theX);
  }

  public void SetY(double theY) {
    EvdaRexCorePINVOKE.ModelData_Directiond2d_SetY(swigCPtr, theY);
  }

}

}
