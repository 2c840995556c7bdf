/*
 * Wraps a native pair of floats through a HandleRef, and X and Y read each value by an
 * EvdaRexCorePINVOKE call. Both Dispose and the finalizer go through Dispose(bool), which frees
 * the native object only if this wrapper owns it.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A coordinate pair of floats.
/// </summary>
public class ModelData_XYf : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_XYf(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_XYf obj) {
    // Null gives a zero handle instead of throwing, so a null wrapper can still be passed on.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_XYf() {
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
          EvdaRexCorePINVOKE.delete_ModelData_XYf(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public float X() {
    float ret = EvdaRexCorePINVOKE.ModelData_XYf_X(swigCPtr);
    return ret;
  }

  public float Y() {
    float ret = EvdaRexCorePINVOKE.ModelData_XYf_Y(swigCPtr);
    return ret;
  }

}

}
