/*
 * Wraps a native mesh patch and exposes its polygon vertex set and index array. It follows the
 * owning-handle lifecycle of the other wrappers: Dispose or finalization deletes the native patch
 * only when this wrapper owns it, and a repeated call does nothing.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>Storage class for mesh patch: uses polygon vertex set split by polygon groups.</summary>
public class ModelData_MeshPatch : global::System.IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_MeshPatch(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_MeshPatch obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_MeshPatch() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    global::System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_MeshPatch(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>Returns polygon vertex set called also PVS.</summary>
  public ModelData_PolyVertexSet PVS() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_MeshPatch_PVS(swigCPtr);
    // A zero pointer becomes null instead of a wrapper on a zero handle, and a non-null result
    // owns the pointer it wraps.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_PolyVertexSet(cPtr, true);
  }

  public ModelData_IndexArray Indices() {
    // The array is wrapped without ownership, so disposing or finalizing it never deletes the
    // native index storage.
    ModelData_IndexArray ret = new ModelData_IndexArray(EvdaRexCorePINVOKE.ModelData_MeshPatch_Indices(swigCPtr), false);
    return ret;
  }

  [System.Obsolete("Deprecated. Use 'object != null' instead of 'object.IsNull()'.")]
  public bool IsNull() {
    bool ret = EvdaRexCorePINVOKE.ModelData_MeshPatch_IsNull(swigCPtr);
    return ret;
  }

}

}
