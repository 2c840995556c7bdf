/*
 * Wraps a native 3D ellipse, built from an axis placement and two radii and derived from
 * ModelData_Conic. The radii can be read back after construction. Cast turns a general curve into
 * an ellipse wrapper, or returns null when native code returns a zero pointer.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Ellipse : ModelData_Conic {
  private HandleRef swigCPtr;

  /// <summary>
  /// The conic base receives the upcast pointer, while swigCPtr keeps the ellipse-typed pointer
  /// used by the radius accessors.
  /// </summary>
  public ModelData_Ellipse(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Ellipse_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Ellipse obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Deletes the native ellipse only when owned, then lets the conic base run its own disposal.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Ellipse(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// The radii are passed without a managed check. Any exception the native constructor leaves
  /// pending is thrown here after the wrapper is built.
  /// </summary>
  public ModelData_Ellipse(ModelData_Axis2Placement thePosition, double theMajorRadius, double theMinorRadius) : this(EvdaRexCorePINVOKE.new_ModelData_Ellipse(ModelData_Axis2Placement.getCPtr(thePosition), theMajorRadius, theMinorRadius), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public double MajorRadius() {
    double ret = EvdaRexCorePINVOKE.ModelData_Ellipse_MajorRadius(swigCPtr);
    return ret;
  }

  public double MinorRadius() {
    double ret = EvdaRexCorePINVOKE.ModelData_Ellipse_MinorRadius(swigCPtr);
    return ret;
  }

  public static ModelData_Ellipse Cast(ModelData_Curve theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Ellipse_Cast(ModelData_Curve.getCPtr(theBase));
    // A zero pointer becomes null. A non-zero result gets a new owning ellipse wrapper.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Ellipse(cPtr, true);
  }
}
}
