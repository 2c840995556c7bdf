/*
 * Wraps a native B-rep checker object. This wrapper exposes only pointer access and lifetime
 * handling: Dispose or the finalizer deletes the native object once, and only when swigCMemOwn was
 * true.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Checks a B-rep and keeps the problems it found.
/// </summary>
public class ModelCheck_BRepChecker : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelCheck_BRepChecker(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelCheck_BRepChecker obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelCheck_BRepChecker() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The flag is cleared before the delete and the pointer is zeroed after it, so a second call
  /// finds a zero handle and does nothing.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelCheck_BRepChecker(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

}

}
