/*
 * Wraps a native 2D offset curve made from a basis ModelData_Curve2d and an offset distance, and
 * gives back the basis curve and the offset. The derived pointer is kept here, while the base
 * receives its upcast form. Dispose deletes through the derived pointer first and then hands on to
 * the base. Cast converts a general 2D curve and returns null when the native cast yields a zero
 * pointer.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_OffsetCurve2d : ModelData_Curve2d {
  private HandleRef swigCPtr;

  public ModelData_OffsetCurve2d(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_OffsetCurve2d_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_OffsetCurve2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_OffsetCurve2d(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_OffsetCurve2d(ModelData_Curve2d theBasisCurve, double theOffset) : this(EvdaRexCorePINVOKE.new_ModelData_OffsetCurve2d(ModelData_Curve2d.getCPtr(theBasisCurve), theOffset), true) {
  }

  public ModelData_Curve2d BasisCurve() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_OffsetCurve2d_BasisCurve(swigCPtr);
    // A zero pointer from the native side becomes null; otherwise the basis curve is wrapped as
    // owning.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve2d(cPtr, true);
  }

  public double Offset() {
    double ret = EvdaRexCorePINVOKE.ModelData_OffsetCurve2d_Offset(swigCPtr);
    return ret;
  }

  public static ModelData_OffsetCurve2d Cast(ModelData_Curve2d theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_OffsetCurve2d_Cast(ModelData_Curve2d.getCPtr(theBase));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_OffsetCurve2d(cPtr, true);
  }

}

}
