/*
 * Wraps a native trimmed 2D curve as a ModelData_Curve2d; the upcast pointer goes to the base,
 * while this class keeps its own pointer and deletes the native object through it when owned.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A 2D curve limited to a parameter range of its basis curve.
/// </summary>
public class ModelData_TrimmedCurve2d : ModelData_Curve2d {
  private HandleRef swigCPtr;

  public ModelData_TrimmedCurve2d(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_TrimmedCurve2d_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_TrimmedCurve2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// base.Dispose runs inside the same lock, after the shared flag has been cleared.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_TrimmedCurve2d(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
