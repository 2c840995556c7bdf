/*
 * Wraps a native toroidal surface that is built from an axis placement plus major and minor radii,
 * and exposes the two radii. It derives from ModelData_ElementarySurface, whose chain receives the
 * upcast pointer, and Cast turns a general ModelData_Surface into this type.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_ToroidalSurface : ModelData_ElementarySurface {
  private HandleRef swigCPtr;

  public ModelData_ToroidalSurface(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_ToroidalSurface_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_ToroidalSurface obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Frees the native surface only when owned, then hands off to the base release.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_ToroidalSurface(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_ToroidalSurface(ModelData_Axis3Placement thePosition, double theMajorRadius, double theMinorRadius) : this(EvdaRexCorePINVOKE.new_ModelData_ToroidalSurface(ModelData_Axis3Placement.getCPtr(thePosition), theMajorRadius, theMinorRadius), true) {
    // Any exception recorded by the native constructor is rethrown here, after the wrapper already
    // holds the pointer.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public double MajorRadius() {
    double ret = EvdaRexCorePINVOKE.ModelData_ToroidalSurface_MajorRadius(swigCPtr);
    return ret;
  }

  public double MinorRadius() {
    double ret = EvdaRexCorePINVOKE.ModelData_ToroidalSurface_MinorRadius(swigCPtr);
    return ret;
  }

  public new static ModelData_ToroidalSurface Cast(ModelData_Surface theBase) {
    // Hides the base Cast. A zero pointer from the native cast gives null; otherwise the result is
    // a new wrapper that owns its pointer.
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_ToroidalSurface_Cast(ModelData_Surface.getCPtr(theBase));
    ModelData_ToroidalSurface ret = (cPtr == IntPtr.Zero) ? null : new ModelData_ToroidalSurface(cPtr, true);
    return ret;
  }

}

}
