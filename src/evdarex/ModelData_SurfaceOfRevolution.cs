/*
 * Wraps a native surface of revolution, built from a basis curve, a location point and a
 * direction. Location returns the point, and the basis curve and direction come from the base
 * swept-surface class. Cast converts a generic surface to this type, or null when the native cast
 * gives no pointer. Dispose releases this class's pointer and then the base one.
 */
namespace evdarex {
using System;
using System.Runtime.InteropServices;

public class ModelData_SurfaceOfRevolution : evdarex.ModelData_SweptSurface {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base class holds the upcast pointer, and this field holds the revolution-typed pointer.
  /// </summary>
  public ModelData_SurfaceOfRevolution(global::System.IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_SurfaceOfRevolution_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_SurfaceOfRevolution obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      // The ownership flag and the handle are both cleared, so the delete runs only once, even
      // across the finalizer.
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_SurfaceOfRevolution(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// All three arguments go to native code through getCPtr, so a null argument becomes a zero
  /// pointer.
  /// </summary>
  public ModelData_SurfaceOfRevolution(evdarex.ModelData_Curve theBasisCurve, evdarex.ModelData_Point theLocation, evdarex.ModelData_Direction theDirection) : this(EvdaRexCorePINVOKE.new_ModelData_SurfaceOfRevolution(evdarex.ModelData_Curve.getCPtr(theBasisCurve), evdarex.ModelData_Point.getCPtr(theLocation), evdarex.ModelData_Direction.getCPtr(theDirection)), true) {
    // Any native construction error is rethrown before the object is returned.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public evdarex.ModelData_Point Location() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_SurfaceOfRevolution_Location(swigCPtr);
    // The pointer is wrapped without a zero check, so this method never returns null, and the
    // point wrapper owns the pointer.
    return new ModelData_Point(cPtr, true);
  }

  public static evdarex.ModelData_SurfaceOfRevolution Cast(evdarex.ModelData_Surface theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_SurfaceOfRevolution_Cast(evdarex.ModelData_Surface.getCPtr(theBase));
    // A zero result means the surface is not a surface of revolution.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_SurfaceOfRevolution(cPtr, true);
  }

}

}
