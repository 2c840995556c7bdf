/*
 * Wraps a native 2D parabola placed by a ModelData_Axis2Placement2d with a focal value. It holds
 * the derived pointer, while ModelData_Conic2d is given the upcast pointer. Dispose deletes
 * through the derived pointer before calling the base. Cast takes a ModelData_Curve2d and returns
 * null when the native cast yields a zero pointer.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Parabola2d : ModelData_Conic2d {
  private HandleRef swigCPtr;

  public ModelData_Parabola2d(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Parabola2d_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Parabola2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Parabola2d(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_Parabola2d(ModelData_Axis2Placement2d thePosition, double theFocal) : this(EvdaRexCorePINVOKE.new_ModelData_Parabola2d(ModelData_Axis2Placement2d.getCPtr(thePosition), theFocal), true) {
    // A native error raised during construction is rethrown here, after the wrapper around the
    // returned pointer already exists.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public double Focal() {
    double ret = EvdaRexCorePINVOKE.ModelData_Parabola2d_Focal(swigCPtr);
    return ret;
  }

  public static ModelData_Parabola2d Cast(ModelData_Curve2d theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Parabola2d_Cast(ModelData_Curve2d.getCPtr(theBase));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Parabola2d(cPtr, true);
  }

}

}
