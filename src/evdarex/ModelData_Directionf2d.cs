/*
 * Wraps a native 2D direction with float coordinates, matching the 2D double version method for
 * method. Reverse, Rotate and the setters change this object in place, while Reversed, Rotated and
 * Crossed return new wrappers that own their results. The rotation angle is a double, while the
 * coordinates and the tolerance are float.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Directionf2d : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  /// <summary>
  /// cMemoryOwn decides whether Dispose deletes the native object; every constructor and method
  /// here that creates a wrapper passes true.
  /// </summary>
  public ModelData_Directionf2d(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Directionf2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Directionf2d() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Clearing the flag before the delete and zeroing the handle keep a repeated call from deleting
  /// the native object twice.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Directionf2d(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_Directionf2d() : this(EvdaRexCorePINVOKE.new_ModelData_Directionf2d__SWIG_0(), true) {
  }

  public ModelData_Directionf2d(float theV) : this(EvdaRexCorePINVOKE.new_ModelData_Directionf2d__SWIG_1(theV), true) {
  }

  public ModelData_Directionf2d(float theX, float theY) : this(EvdaRexCorePINVOKE.new_ModelData_Directionf2d__SWIG_2(theX, theY), true) {
  }

  /// <summary>
  /// No range check on i happens here; it is sent to native code as given.
  /// </summary>
  public float Access(uint i) {
    float ret = EvdaRexCorePINVOKE.ModelData_Directionf2d_Access__SWIG_0(swigCPtr, i);
    return ret;
  }

  public float X() {
    float ret = EvdaRexCorePINVOKE.ModelData_Directionf2d_X__SWIG_0(swigCPtr);
    return ret;
  }

  public float Y() {
    float ret = EvdaRexCorePINVOKE.ModelData_Directionf2d_Y__SWIG_0(swigCPtr);
    return ret;
  }

  public void Reverse() {
    EvdaRexCorePINVOKE.ModelData_Directionf2d_Reverse(swigCPtr);
  }

  public ModelData_Directionf2d Reversed() {
    ModelData_Directionf2d ret = new ModelData_Directionf2d(EvdaRexCorePINVOKE.ModelData_Directionf2d_Reversed(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// A null theOther becomes a zero handle through getCPtr, and a native error is rethrown after
  /// the call.
  /// </summary>
  public bool IsParallel(ModelData_Directionf2d theOther, float theTolerance) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Directionf2d_IsParallel(swigCPtr, ModelData_Directionf2d.getCPtr(theOther), theTolerance);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public float Dot(ModelData_Directionf2d theOther) {
    float ret = EvdaRexCorePINVOKE.ModelData_Directionf2d_Dot(swigCPtr, ModelData_Directionf2d.getCPtr(theOther));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The cross product of two 2D directions is returned as this 2D type, owned by the new wrapper.
  /// </summary>
  public ModelData_Directionf2d Crossed(ModelData_Directionf2d theOther) {
    ModelData_Directionf2d ret = new ModelData_Directionf2d(EvdaRexCorePINVOKE.ModelData_Directionf2d_Crossed(swigCPtr, ModelData_Directionf2d.getCPtr(theOther)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Takes only an angle and checks for no pending exception, like the 2D double version.
  /// </summary>
  public void Rotate(double theAngle) {
    EvdaRexCorePINVOKE.ModelData_Directionf2d_Rotate(swigCPtr, theAngle);
  }

  public ModelData_Directionf2d Rotated(double theAngle) {
    ModelData_Directionf2d ret = new ModelData_Directionf2d(EvdaRexCorePINVOKE.ModelData_Directionf2d_Rotated(swigCPtr, theAngle), true);
    return ret;
  }

  public void SetX(float theX) {
    EvdaRexCorePINVOKE.ModelData_Directionf2d_SetX(swigCPtr, theX);
  }

  public void SetY(float theY) {
    EvdaRexCorePINVOKE.ModelData_Directionf2d_SetY(swigCPtr, theY);
  }

}

}
