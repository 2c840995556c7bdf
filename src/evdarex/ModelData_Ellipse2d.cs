/*
 * Wraps a native 2D ellipse, defined by a 2D axis placement and major and minor radii, as a
 * ModelData_Conic2d. Construction rethrows any pending native exception. Cast maps a general 2D
 * curve to an ellipse wrapper, or null when the native cast returns zero.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Ellipse2d : ModelData_Conic2d {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base gets the pointer from ModelData_Ellipse2d_SWIGUpcast, and swigCPtr keeps the original
  /// for this class's calls.
  /// </summary>
  public ModelData_Ellipse2d(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Ellipse2d_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Ellipse2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Native deletion happens only for an owning wrapper. The handle is zeroed either way before the
  /// base disposes.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Ellipse2d(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Takes a 2D placement, unlike the 3D ellipse's ModelData_Axis2Placement, and checks for a
  /// pending native exception after construction.
  /// </summary>
  public ModelData_Ellipse2d(ModelData_Axis2Placement2d thePosition, double theMajorRadius, double theMinorRadius) : this(EvdaRexCorePINVOKE.new_ModelData_Ellipse2d(ModelData_Axis2Placement2d.getCPtr(thePosition), theMajorRadius, theMinorRadius), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public double MajorRadius() {
    double ret = EvdaRexCorePINVOKE.ModelData_Ellipse2d_MajorRadius(swigCPtr);
    return ret;
  }

  public double MinorRadius() {
    double ret = EvdaRexCorePINVOKE.ModelData_Ellipse2d_MinorRadius(swigCPtr);
    return ret;
  }

  public static ModelData_Ellipse2d Cast(ModelData_Curve2d theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Ellipse2d_Cast(ModelData_Curve2d.getCPtr(theBase));
    // A zero pointer yields null. Any other result is wrapped as owned.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Ellipse2d(cPtr, true);
  }
}
}
