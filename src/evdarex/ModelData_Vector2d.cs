/*
 * Reads the two coordinates of a native 2D vector; no constructor here allocates, so every
 * instance wraps a pointer passed in together with its ownership flag.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A 2D vector of doubles held by the native side.
/// </summary>
public class ModelData_Vector2d : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_Vector2d(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Vector2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Vector2d() {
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
          EvdaRexCorePINVOKE.delete_ModelData_Vector2d(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Each call reads the native value afresh; after Dispose the handle is zero, so the call passes
  /// a null pointer.
  /// </summary>
  public double X() {
    double ret = EvdaRexCorePINVOKE.ModelData_Vector2d_X(swigCPtr);
    return ret;
  }

  public double Y() {
    double ret = EvdaRexCorePINVOKE.ModelData_Vector2d_Y(swigCPtr);
    return ret;
  }

}

}
