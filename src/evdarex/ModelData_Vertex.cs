/*
 * Wraps a native B-rep vertex as a ModelData_Shape; the upcast pointer goes to the base, and this
 * class keeps its own pointer and deletes the native vertex through it when owned.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A B-rep vertex: a point with a tolerance.
/// </summary>
public class ModelData_Vertex : ModelData_Shape {
  private HandleRef swigCPtr;

  public ModelData_Vertex(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Vertex_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(ModelData_Vertex obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Clearing the shared flag first means base.Dispose sees the vertex as no longer owned.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Vertex(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
