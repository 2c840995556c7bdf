/*
 * Wraps a native pair of doubles reached through a HandleRef; X and Y each read one value with an
 * EvdaRexCorePINVOKE call on that handle. Dispose and the finalizer both end in Dispose(bool),
 * which deletes the native object only when this wrapper owns it and then zeroes the handle.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A coordinate pair of doubles.
/// </summary>
public class ModelData_XYd : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_XYd(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_XYd obj) {
    // A null wrapper gives a zero handle rather than an exception.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_XYd() {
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
          // Cleared before the delete, so a repeated Dispose, or the finalizer after one, finds
          // nothing left to delete.
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_XYd(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public double X() {
    double ret = EvdaRexCorePINVOKE.ModelData_XYd_X(swigCPtr);
    return ret;
  }

  public double Y() {
    double ret = EvdaRexCorePINVOKE.ModelData_XYd_Y(swigCPtr);
    return ret;
  }

}

}
