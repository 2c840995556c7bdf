/*
 * Holds a native deviation-segment handle and releases it through the dispose pattern. Dispose()
 * and the finalizer both go through Dispose(bool), and Dispose() also cancels finalization once
 * the handle is released.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A stretch along which a shape deviates from its tolerance.
/// </summary>
public class ModelCheck_DeviationSegment : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelCheck_DeviationSegment(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero handle, so callers can pass a missing segment to native calls
  /// without checking it first.
  /// </summary>
  public static HandleRef getCPtr(ModelCheck_DeviationSegment obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelCheck_DeviationSegment() {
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
          EvdaRexCorePINVOKE.delete_ModelCheck_DeviationSegment(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

}

}
