/*
 * Wraps a native BIM model on top of Base_PublicObject, which gets the upcast pointer and the
 * caller's ownership flag. Dispose deletes through this class's own pointer before calling the
 * base.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A BIM model: the building elements read from an IFC file.
/// </summary>
public class ModelData_BIMModel : Base_PublicObject {
  private HandleRef swigCPtr;

  public ModelData_BIMModel(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_BIMModel_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(ModelData_BIMModel obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    // The lock makes concurrent Dispose calls run one after another, so only the first one sees a
    // non-zero handle and acts on it.
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BIMModel(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
