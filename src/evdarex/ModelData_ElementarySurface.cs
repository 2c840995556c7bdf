/*
 * Wraps a native elementary surface above ModelData_Surface. This class and its base each keep a
 * handle made from one pointer, and Dispose releases them from this class down.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A surface placed by an axis (plane, cylinder, cone, sphere, torus).
/// </summary>
public class ModelData_ElementarySurface : ModelData_Surface {
  private HandleRef swigCPtr;

  public ModelData_ElementarySurface(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_ElementarySurface_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_ElementarySurface obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          // This runs only for an owned, non-zero handle. The flag is cleared first so the delete
          // happens at most once.
          EvdaRexCorePINVOKE.delete_ModelData_ElementarySurface(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
