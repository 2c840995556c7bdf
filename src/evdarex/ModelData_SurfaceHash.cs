/*
 * Wraps a native hashing object that maps a surface to an unsigned 32-bit value. The wrapper owns
 * the native object it creates and frees it once through Dispose or the finalizer. The lock and
 * the zero check in Dispose make repeated calls harmless.
 */
namespace evdarex {
using System;
using System.Runtime.InteropServices;

public class ModelData_SurfaceHash : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// Cleared by Dispose before the delete, so the native object is freed at most once.
  /// </summary>
  protected bool swigCMemOwn;

  public ModelData_SurfaceHash(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_SurfaceHash obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_SurfaceHash() {
    // Runs only when Dispose was not called, because Dispose suppresses finalization.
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
          EvdaRexCorePINVOKE.delete_ModelData_SurfaceHash(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Returns the native result for the surface's pointer. A null surface is passed as a zero
  /// pointer.
  /// </summary>
  public uint Apply(evdarex.ModelData_Surface theSurface) {
    uint ret = EvdaRexCorePINVOKE.ModelData_SurfaceHash_Apply(swigCPtr, evdarex.ModelData_Surface.getCPtr(theSurface));
    return ret;
  }

  /// <summary>
  /// Creates the native hasher and owns it.
  /// </summary>
  public ModelData_SurfaceHash() : this(EvdaRexCorePINVOKE.new_ModelData_SurfaceHash(), true) {
  }

}

}
