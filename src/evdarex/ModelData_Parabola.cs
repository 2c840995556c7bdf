/*
 * Wraps a native parabola defined by an axis placement and a focal value, which can be read back
 * through Focal. The derived pointer is kept here, while ModelData_Conic gets the upcast one. Cast
 * converts a ModelData_Curve and gives null when the native cast yields a zero pointer.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Parabola : ModelData_Conic {
  private HandleRef swigCPtr;

  public ModelData_Parabola(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Parabola_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Parabola obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          // Deletion goes through the derived pointer before base.Dispose runs.
          EvdaRexCorePINVOKE.delete_ModelData_Parabola(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_Parabola(ModelData_Axis2Placement thePosition, double theFocal) : this(EvdaRexCorePINVOKE.new_ModelData_Parabola(ModelData_Axis2Placement.getCPtr(thePosition), theFocal), true) {
    // The pending-exception check runs only after this(...) has wrapped the returned pointer as
    // owning.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public double Focal() {
    double ret = EvdaRexCorePINVOKE.ModelData_Parabola_Focal(swigCPtr);
    return ret;
  }

  public static ModelData_Parabola Cast(ModelData_Curve theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Parabola_Cast(ModelData_Curve.getCPtr(theBase));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Parabola(cPtr, true);
  }

}

}
