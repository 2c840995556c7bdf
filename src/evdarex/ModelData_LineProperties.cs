/*
 * Holds a native line-properties handle and manages only its lifetime. Dispose() releases it right
 * away and suppresses the finalizer, and the finalizer releases it otherwise.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Line width and pattern of an appearance.
/// </summary>
public class ModelData_LineProperties : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_LineProperties(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_LineProperties obj) {
    // A null wrapper gives a zero handle, so native calls can receive a missing value without a
    // separate check.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_LineProperties() {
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
          EvdaRexCorePINVOKE.delete_ModelData_LineProperties(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

}

}
