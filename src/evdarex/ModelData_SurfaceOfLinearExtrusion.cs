/*
 * Wraps a native surface made by sweeping a basis curve along a direction. The constructor takes
 * both and rethrows any error the native side reports. Cast converts a generic surface, or returns
 * null when the native cast gives no pointer. The basis curve and direction are read through the
 * base swept-surface class.
 */
namespace evdarex {
using System;
using System.Runtime.InteropServices;

public class ModelData_SurfaceOfLinearExtrusion : evdarex.ModelData_SweptSurface {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base swept surface gets the upcast pointer, and this field keeps the extrusion-typed
  /// pointer.
  /// </summary>
  public ModelData_SurfaceOfLinearExtrusion(global::System.IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_SurfaceOfLinearExtrusion_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_SurfaceOfLinearExtrusion obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      // Deletes only when the handle is set and owned. Clearing both flag and handle keeps a
      // second Dispose from deleting again.
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_SurfaceOfLinearExtrusion(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Null arguments reach the native constructor as zero pointers, through getCPtr.
  /// </summary>
  public ModelData_SurfaceOfLinearExtrusion(evdarex.ModelData_Curve theBasisCurve, evdarex.ModelData_Direction theDirection) : this(EvdaRexCorePINVOKE.new_ModelData_SurfaceOfLinearExtrusion(evdarex.ModelData_Curve.getCPtr(theBasisCurve), evdarex.ModelData_Direction.getCPtr(theDirection)), true) {
    // A native construction error is surfaced here as a managed exception.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public static evdarex.ModelData_SurfaceOfLinearExtrusion Cast(evdarex.ModelData_Surface theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_SurfaceOfLinearExtrusion_Cast(evdarex.ModelData_Surface.getCPtr(theBase));
    // A zero result means the surface is not a linear extrusion, and null is returned.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_SurfaceOfLinearExtrusion(cPtr, true);
  }

}

}
