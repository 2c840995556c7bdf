/*
 * Wraps a native layer above ModelData_BaseObject. The upcast pointer goes to the base and the
 * original stays in swigCPtr, and both share one ownership flag.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A named layer that scene graph elements can belong to.
/// </summary>
public class ModelData_Layer : ModelData_BaseObject {
  private HandleRef swigCPtr;

  public ModelData_Layer(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Layer_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(ModelData_Layer obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          // The flag was already cleared, so the base class sees this wrapper as not owning and
          // does not delete a second time.
          EvdaRexCorePINVOKE.delete_ModelData_Layer(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
