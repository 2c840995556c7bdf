/*
 * Wraps a native coordinate pair as a ModelData_XYd; the base gets the upcast pointer, and this
 * class keeps its own for deleting the native object.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The default coordinate pair; it shares the ownership flag with its base.
/// </summary>
public class ModelData_XY : ModelData_XYd {
  private HandleRef swigCPtr;

  public ModelData_XY(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_XY_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_XY obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Clearing the shared flag before base.Dispose means the base sees the pair as no longer owned.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_XY(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
