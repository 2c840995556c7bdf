/*
 * Holds a native matrix of doubles and only manages its lifetime. Dispose() and the finalizer both
 * go through Dispose(bool), which deletes the matrix only when this wrapper owns it.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A matrix of doubles, row by row, as the native side lays it out.
/// </summary>
public class ModelData_DoubleMatrix : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  /// <summary>
  /// With cMemoryOwn false, disposing just zeroes the handle and leaves the native matrix alone.
  /// </summary>
  public ModelData_DoubleMatrix(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_DoubleMatrix obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_DoubleMatrix() {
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
          EvdaRexCorePINVOKE.delete_ModelData_DoubleMatrix(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

}

}
