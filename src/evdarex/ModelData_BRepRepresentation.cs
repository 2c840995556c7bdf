/*
 * Wraps a native B-rep representation above ModelData_BaseObject. This class and its base each
 * keep a handle, and Dispose releases this class's handle before the base's.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The exact B-rep representation of a part.
/// </summary>
public class ModelData_BRepRepresentation : ModelData_BaseObject {
  private HandleRef swigCPtr;

  /// <summary>
  /// Both handles come from cPtr. The base gets the upcast form and swigCPtr gets the pointer as
  /// given, and both obey cMemoryOwn.
  /// </summary>
  public ModelData_BRepRepresentation(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_BRepRepresentation_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(ModelData_BRepRepresentation obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BRepRepresentation(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
