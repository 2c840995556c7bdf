/*
 * Wraps a native B-rep wire as a ModelData_Shape, passing the upcast pointer to the base and
 * keeping its own pointer for deletion.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A B-rep wire: connected edges.
/// </summary>
public class ModelData_Wire : ModelData_Shape {
  private HandleRef swigCPtr;

  public ModelData_Wire(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Wire_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(ModelData_Wire obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The shared flag is cleared before the delete and before base.Dispose runs under the same lock.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Wire(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
