/*
 * Wraps a native offset surface defined by a basis ModelData_Surface and an offset distance, and
 * returns both on request. It stores the derived pointer itself and passes the upcast pointer to
 * ModelData_Surface, sharing one ownership flag with it. Cast gives null when the native cast
 * returns a zero pointer, and otherwise a new owning wrapper.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_OffsetSurface : ModelData_Surface {
  private HandleRef swigCPtr;

  public ModelData_OffsetSurface(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_OffsetSurface_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_OffsetSurface obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    // The lock and the zero-handle check keep this class from deleting more than once, and
    // base.Dispose runs in every case.
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_OffsetSurface(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_OffsetSurface(ModelData_Surface theBasisSurface, double theOffset) : this(EvdaRexCorePINVOKE.new_ModelData_OffsetSurface(ModelData_Surface.getCPtr(theBasisSurface), theOffset), true) {
  }

  public ModelData_Surface BasisSurface() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_OffsetSurface_BasisSurface(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Surface(cPtr, true);
  }

  public double Offset() {
    double ret = EvdaRexCorePINVOKE.ModelData_OffsetSurface_Offset(swigCPtr);
    return ret;
  }

  public static ModelData_OffsetSurface Cast(ModelData_Surface theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_OffsetSurface_Cast(ModelData_Surface.getCPtr(theBase));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_OffsetSurface(cPtr, true);
  }

}

}
