/*
 * Wraps a native hash object for 2D curves: Apply hands the curve's native pointer to native code
 * and returns the uint it computes. The wrapper keeps that pointer in a HandleRef with an
 * ownership flag, and only an owning wrapper deletes the native object.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Curve2dHash : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_Curve2dHash(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Curve2dHash obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Curve2dHash() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Under the lock, the flag is cleared before the native delete and the handle is then zeroed, so
  /// a second call, explicit or from the finalizer, does nothing.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Curve2dHash(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public uint Apply(ModelData_Curve2d theCurve) {
    uint ret = EvdaRexCorePINVOKE.ModelData_Curve2dHash_Apply(swigCPtr, ModelData_Curve2d.getCPtr(theCurve));
    return ret;
  }

  public ModelData_Curve2dHash() : this(EvdaRexCorePINVOKE.new_ModelData_Curve2dHash(), true) {
  }

}

}
