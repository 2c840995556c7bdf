/*
 * Manages a native list of shapes through a handle. It supports appending, counting, indexed read
 * and write, and reading the first element. Each shape the list returns is a new wrapper that owns
 * the pointer the native call gave back, and a zero pointer becomes null.
 */
namespace evdarex {
using System;
using System.Runtime.InteropServices;

public class ModelData_ShapeList : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper must delete the native list. Dispose clears it, so the delete happens
  /// at most once.
  /// </summary>
  protected bool swigCMemOwn;

  public ModelData_ShapeList(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_ShapeList obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_ShapeList() {
    // The finalizer passes false and frees only the native list if Dispose was never called.
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    // The native list is already freed at this point, so the finalizer is suppressed.
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      // A zero handle means the list was already disposed, so calling Dispose again does nothing.
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_ShapeList(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Creates an empty native list and owns it.
  /// </summary>
  public ModelData_ShapeList() : this(EvdaRexCorePINVOKE.new_ModelData_ShapeList(), true) {
  }

  public void Append(evdarex.ModelData_Shape theElement) {
    EvdaRexCorePINVOKE.ModelData_ShapeList_Append(swigCPtr, evdarex.ModelData_Shape.getCPtr(theElement));
  }

  public uint Size() {
    uint ret = EvdaRexCorePINVOKE.ModelData_ShapeList_Size(swigCPtr);
    return ret;
  }

  public bool IsEmpty() {
    bool ret = EvdaRexCorePINVOKE.ModelData_ShapeList_IsEmpty(swigCPtr);
    return ret;
  }

  public evdarex.ModelData_Shape First() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_ShapeList_First(swigCPtr);
    // A zero pointer from native code, for example for an empty list, is returned as null.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Shape(cPtr, true);
  }

  public evdarex.ModelData_Shape Element(uint theIndex) {
    // The index is a uint, so a negative index cannot be passed. Range handling is left to the
    // native side.
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_ShapeList_Element__SWIG_0(swigCPtr, theIndex);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Shape(cPtr, true);
  }

  public evdarex.ModelData_Shape Access(uint theIndex) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_ShapeList_Access__SWIG_0(swigCPtr, theIndex);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Shape(cPtr, true);
  }

  public void SetElement(uint theIndex, evdarex.ModelData_Shape theShape) {
    EvdaRexCorePINVOKE.ModelData_ShapeList_SetElement(swigCPtr, theIndex, evdarex.ModelData_Shape.getCPtr(theShape));
  }

}

}
