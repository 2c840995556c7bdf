/*
 * Base wrapper for native swept surfaces, exposing the basis curve and direction shared by its
 * subclasses. Subclasses pass their upcast pointer to this class's constructor, and this class
 * passes its own upcast pointer on to the base surface. Cast converts a generic surface, or
 * returns null when the native cast gives no pointer. Each level frees its own handle before
 * calling the next base Dispose.
 */
namespace evdarex {
using System;
using System.Runtime.InteropServices;

public class ModelData_SweptSurface : evdarex.ModelData_Surface {
  private HandleRef swigCPtr;

  /// <summary>
  /// The surface base receives the upcast pointer, and this field keeps the swept-surface-typed
  /// pointer.
  /// </summary>
  public ModelData_SweptSurface(global::System.IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_SweptSurface_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_SweptSurface obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      // Runs under the lock, so the delete happens once. The base Dispose always runs afterwards.
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_SweptSurface(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public evdarex.ModelData_Curve BasisCurve() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_SweptSurface_BasisCurve(swigCPtr);
    // A zero pointer becomes null, and otherwise the curve wrapper owns the pointer.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve(cPtr, true);
  }

  public evdarex.ModelData_Direction Direction() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_SweptSurface_Direction(swigCPtr);
    // Unlike BasisCurve, there is no zero check here, so this method always returns a wrapper.
    return new ModelData_Direction(cPtr, true);
  }

  public static evdarex.ModelData_SweptSurface Cast(evdarex.ModelData_Surface theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_SweptSurface_Cast(evdarex.ModelData_Surface.getCPtr(theBase));
    // Returns null when the native cast yields a zero pointer.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_SweptSurface(cPtr, true);
  }

}

}
