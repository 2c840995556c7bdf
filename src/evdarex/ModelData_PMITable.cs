/*
 * Wraps a native PMI table above ModelData_BaseObject. The base holds the upcast pointer and this
 * class holds the original, and Dispose releases this level before the base.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Product manufacturing information of a scene graph element.
/// </summary>
public class ModelData_PMITable : ModelData_BaseObject {
  private HandleRef swigCPtr;

  public ModelData_PMITable(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_PMITable_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(ModelData_PMITable obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          // This runs once at most: the owning flag is cleared just before it and the handle is
          // zeroed right after.
          EvdaRexCorePINVOKE.delete_ModelData_PMITable(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
