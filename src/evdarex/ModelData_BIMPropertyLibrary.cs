/*
 * Wraps a native BIM property library. The base is built from the upcast pointer and swigCPtr
 * keeps the original, and both follow the same ownership flag.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The property sets of a BIM object.
/// </summary>
public class ModelData_BIMPropertyLibrary : ModelData_BIMBaseObject {
  private HandleRef swigCPtr;

  public ModelData_BIMPropertyLibrary(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_BIMPropertyLibrary_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(ModelData_BIMPropertyLibrary obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BIMPropertyLibrary(swigCPtr);
        }
        // Zeroing the handle makes later Dispose calls skip this block, and getCPtr then returns a
        // zero handle for this wrapper.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
