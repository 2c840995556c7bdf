/*
 * Wraps a native BIM material. ModelData_BIMBaseObject receives the upcast pointer together with
 * the caller's ownership flag, and swigCPtr keeps the material pointer for calls typed to this
 * class.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The material of a BIM geometry element.
/// </summary>
public class ModelData_BIMMaterial : ModelData_BIMBaseObject {
  private HandleRef swigCPtr;

  public ModelData_BIMMaterial(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_BIMMaterial_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(ModelData_BIMMaterial obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        // swigCMemOwn is the field shared with the base class. Clearing it here means the base
        // class sees it as false once base.Dispose runs.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BIMMaterial(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
