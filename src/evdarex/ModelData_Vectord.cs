/*
 * Reads the three double coordinates of a native vector and serves as the base of
 * ModelData_Vector; each instance wraps a native pointer with an ownership flag set by whoever
 * creates it.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A 3D vector of doubles held by the native side.
/// </summary>
public class ModelData_Vectord : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_Vectord(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Vectord obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Vectord() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// ModelData_Vector reaches this after clearing the shared flag, so then this only resets this
  /// class's own handle.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Vectord(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Coordinates are fetched from native memory on every call; nothing is cached in the wrapper.
  /// </summary>
  public double X() {
    double ret = EvdaRexCorePINVOKE.ModelData_Vectord_X(swigCPtr);
    return ret;
  }

  public double Y() {
    double ret = EvdaRexCorePINVOKE.ModelData_Vectord_Y(swigCPtr);
    return ret;
  }

  public double Z() {
    double ret = EvdaRexCorePINVOKE.ModelData_Vectord_Z(swigCPtr);
    return ret;
  }

}

}
