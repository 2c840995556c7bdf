/*
 * Holds a native list of poly shapes, reads its size, and wraps single elements. Every element
 * read creates a new owning wrapper, so elements are not shared between calls.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A native list of the poly shapes of one poly representation.
/// </summary>
public class ModelData_PolyShapeList : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_PolyShapeList(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_PolyShapeList obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_PolyShapeList() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_PolyShapeList(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Asks the native side each time, so the count reflects the list's current state.
  /// </summary>
  public uint Size() {
    uint ret = EvdaRexCorePINVOKE.ModelData_PolyShapeList_Size(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The index is unsigned. Each call returns a new wrapper that owns its handle, or null for a
  /// zero pointer, so two calls with the same index give two distinct managed objects.
  /// </summary>
  public ModelData_PolyShape Element(uint theIndex) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_PolyShapeList_Element(swigCPtr, theIndex);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_PolyShape(cPtr, true);
  }

}

}
