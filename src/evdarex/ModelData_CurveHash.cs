/*
 * Follows the same pattern as the 2D curve hash, but for 3D curves. Apply returns the native uint
 * hash of the given curve, and the parameterless constructor creates a native hash object that
 * this wrapper owns and frees.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_CurveHash : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_CurveHash(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero handle, so callers can pass null through to native functions
  /// without a check here.
  /// </summary>
  public static HandleRef getCPtr(ModelData_CurveHash obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_CurveHash() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_CurveHash(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public uint Apply(ModelData_Curve theCurve) {
    uint ret = EvdaRexCorePINVOKE.ModelData_CurveHash_Apply(swigCPtr, ModelData_Curve.getCPtr(theCurve));
    return ret;
  }

  public ModelData_CurveHash() : this(EvdaRexCorePINVOKE.new_ModelData_CurveHash(), true) {
  }

}

}
