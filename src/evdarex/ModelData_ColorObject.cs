/*
 * Wraps a native colour object that sits in the ModelData_BaseObject hierarchy. The base gets the
 * upcast pointer and swigCPtr keeps the original, and both follow the same ownership.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A colour that lives in the scene graph as a shared base object.
/// </summary>
public class ModelData_ColorObject : ModelData_BaseObject {
  private HandleRef swigCPtr;

  public ModelData_ColorObject(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_ColorObject_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(ModelData_ColorObject obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        // The ownership flag is shared with the base, so only this level issues the delete and the
        // base sees the flag already cleared.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_ColorObject(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
