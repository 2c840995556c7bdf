/*
 * Wraps a native cylindrical surface built from a placement and a radius. The constructor sends
 * the upcast pointer to the surface base class and keeps the original pointer for
 * cylinder-specific calls such as Radius.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_CylindricalSurface : ModelData_ElementarySurface {
  private HandleRef swigCPtr;

  public ModelData_CylindricalSurface(IntPtr cPtr, bool cMemoryOwn)
      : base(EvdaRexCorePINVOKE.ModelData_CylindricalSurface_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_CylindricalSurface obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The derived native delete runs first and clears the shared ownership flag, then the base
  /// Dispose runs on its own handle.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_CylindricalSurface(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_CylindricalSurface(ModelData_Axis3Placement thePosition, double theRadius) : this(EvdaRexCorePINVOKE.new_ModelData_CylindricalSurface(ModelData_Axis3Placement.getCPtr(thePosition), theRadius), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public double Radius() {
    double ret = EvdaRexCorePINVOKE.ModelData_CylindricalSurface_Radius(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Returns null when the native cast yields a zero pointer; otherwise the new wrapper owns the
  /// returned pointer.
  /// </summary>
  public static ModelData_CylindricalSurface Cast(ModelData_Surface theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_CylindricalSurface_Cast(ModelData_Surface.getCPtr(theBase));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_CylindricalSurface(cPtr, true);
  }

}

}
