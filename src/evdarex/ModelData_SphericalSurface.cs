/*
 * Wraps a native spherical surface, defined by an axis placement and a radius. Radius reads that
 * value back, and Cast converts a generic surface to this type, giving null when the native cast
 * finds no pointer. The class has its own native pointer and releases it before the base
 * elementary-surface Dispose runs.
 */
namespace evdarex {
using System;
using System.Runtime.InteropServices;

public class ModelData_SphericalSurface : evdarex.ModelData_ElementarySurface {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base class receives the upcast pointer, and this wrapper keeps the sphere-typed pointer.
  /// </summary>
  public ModelData_SphericalSurface(global::System.IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_SphericalSurface_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_SphericalSurface obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      // Releases only while the handle is non-zero and ownership is held, and zeroes the handle so
      // that a repeated Dispose skips the delete.
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_SphericalSurface(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// The native constructor receives the placement's pointer and the radius unchanged.
  /// </summary>
  public ModelData_SphericalSurface(evdarex.ModelData_Axis3Placement thePosition, double theRadius) : this(EvdaRexCorePINVOKE.new_ModelData_SphericalSurface(evdarex.ModelData_Axis3Placement.getCPtr(thePosition), theRadius), true) {
    // Any error recorded by the native constructor is rethrown here, before the new object is
    // used.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public double Radius() {
    double ret = EvdaRexCorePINVOKE.ModelData_SphericalSurface_Radius(swigCPtr);
    return ret;
  }

  public static evdarex.ModelData_SphericalSurface Cast(evdarex.ModelData_Surface theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_SphericalSurface_Cast(evdarex.ModelData_Surface.getCPtr(theBase));
    // A zero pointer means the surface is not spherical, and null is returned.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_SphericalSurface(cPtr, true);
  }

}

}
