/*
 * Wraps a native iterator over the edges of a wire, built from the wire together with a face.
 * Callers loop with HasNext and Next. Each Next returns the following edge as an owning wrapper,
 * or null when the native side returns a zero pointer. IsValid passes through the native
 * iterator's own result.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_OrderedWireIterator : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_OrderedWireIterator(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_OrderedWireIterator obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_OrderedWireIterator() {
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
          EvdaRexCorePINVOKE.delete_ModelData_OrderedWireIterator(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_OrderedWireIterator(ModelData_Wire theWire, ModelData_Face theFace) : this(EvdaRexCorePINVOKE.new_ModelData_OrderedWireIterator(ModelData_Wire.getCPtr(theWire), ModelData_Face.getCPtr(theFace)), true) {
  }

  /// <summary>
  /// Call this before each Next; the answer comes directly from the native iterator.
  /// </summary>
  public bool HasNext() {
    bool ret = EvdaRexCorePINVOKE.ModelData_OrderedWireIterator_HasNext(swigCPtr);
    return ret;
  }

  public ModelData_Edge Next() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_OrderedWireIterator_Next(swigCPtr);
    // Each call produces a new wrapper that is marked as owning.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Edge(cPtr, true);
  }

  public bool IsValid() {
    bool ret = EvdaRexCorePINVOKE.ModelData_OrderedWireIterator_IsValid(swigCPtr);
    return ret;
  }

}

}
