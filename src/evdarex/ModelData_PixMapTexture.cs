/*
 * Wraps a native pixmap texture above ModelData_Texture. The base gets the upcast pointer and
 * swigCPtr keeps the original, and disposal goes from this level down.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A texture whose pixels are held in memory rather than in a file.
/// </summary>
public class ModelData_PixMapTexture : ModelData_Texture {
  private HandleRef swigCPtr;

  public ModelData_PixMapTexture(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_PixMapTexture_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(ModelData_PixMapTexture obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          // This is reached only while owned. Clearing the shared flag first stops the base class
          // from deleting through its own handle.
          EvdaRexCorePINVOKE.delete_ModelData_PixMapTexture(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
