/*
 * Wraps a native poly representation above ModelData_BaseObject and exposes its shapes through
 * Get. Get hands back a separate list wrapper that has its own lifetime.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The polygonal (mesh) representation of a part.
/// </summary>
public class ModelData_PolyRepresentation : ModelData_BaseObject {
  private HandleRef swigCPtr;

  public ModelData_PolyRepresentation(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_PolyRepresentation_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(ModelData_PolyRepresentation obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_PolyRepresentation(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_PolyShapeList Get() {
    // Each call builds a new wrapper that owns the returned list, or returns null when the native
    // side gives a zero pointer. Dispose each returned list on its own.
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_PolyRepresentation_Get(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_PolyShapeList(cPtr, true);
  }

}

}
