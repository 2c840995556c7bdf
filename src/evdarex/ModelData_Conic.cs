/*
 * Wraps a native conic curve above ModelData_Curve. This class and the base each keep a handle
 * made from the same pointer, and disposal releases this class's handle first.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A conic curve (circle, ellipse, hyperbola, parabola) placed by an axis.
/// </summary>
public class ModelData_Conic : ModelData_Curve {
  private HandleRef swigCPtr;

  public ModelData_Conic(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Conic_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Conic obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          // The flag was cleared just before this call, so repeated Dispose calls cannot delete
          // again.
          EvdaRexCorePINVOKE.delete_ModelData_Conic(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
