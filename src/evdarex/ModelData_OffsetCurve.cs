/*
 * Wraps a native offset curve built from a basis curve, an offset distance and a direction, and
 * exposes those three values again. It keeps its own pointer to the derived native object, while
 * the base ModelData_Curve receives the upcast pointer; both share one ownership flag. Cast turns
 * a general curve into this type and yields null when the native cast gives a zero pointer.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_OffsetCurve : ModelData_Curve {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base gets the pointer converted to the ModelData_Curve form, while this class keeps the
  /// original pointer for its own calls.
  /// </summary>
  public ModelData_OffsetCurve(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_OffsetCurve_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_OffsetCurve obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // swigCMemOwn is the inherited field, so clearing it here means base.Dispose finds the
          // flag already false.
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_OffsetCurve(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_OffsetCurve(ModelData_Curve theBasisCurve, double theOffset, ModelData_Direction theDir) : this(EvdaRexCorePINVOKE.new_ModelData_OffsetCurve(ModelData_Curve.getCPtr(theBasisCurve), theOffset, ModelData_Direction.getCPtr(theDir)), true) {
    // This check runs only after this(...) has already wrapped the new pointer as owning.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Curve BasisCurve() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_OffsetCurve_BasisCurve(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve(cPtr, true);
  }

  public ModelData_Direction Direction() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_OffsetCurve_Direction(swigCPtr);
    return new ModelData_Direction(cPtr, true);
  }

  public double Offset() {
    double ret = EvdaRexCorePINVOKE.ModelData_OffsetCurve_Offset(swigCPtr);
    return ret;
  }

  public static ModelData_OffsetCurve Cast(ModelData_Curve theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_OffsetCurve_Cast(ModelData_Curve.getCPtr(theBase));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_OffsetCurve(cPtr, true);
  }

}

}
