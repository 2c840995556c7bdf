/*
 * Builds a native list of 2D vectors: the parameterless constructor allocates an owned, empty
 * native list, and the array constructor chains to it and then adds each element in array order.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A native list of ModelData_Vector2d values; built empty or from a managed array.
/// </summary>
public class ModelData_Vector2dList : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_Vector2dList(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Vector2dList obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Vector2dList() {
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
          EvdaRexCorePINVOKE.delete_ModelData_Vector2dList(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_Vector2dList() : this(EvdaRexCorePINVOKE.new_ModelData_Vector2dList(), true) {
  }

  /// <summary>
  /// A null element goes across as a zero handle; an exception left pending by the native side is
  /// thrown here, which stops the array constructor with the earlier elements already added.
  /// </summary>
  public void Add(ModelData_Vector2d theElement) {
    EvdaRexCorePINVOKE.ModelData_Vector2dList_Add(swigCPtr, ModelData_Vector2d.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// theElements must not be null, since foreach over a null array throws NullReferenceException;
  /// an empty array gives an empty list.
  /// </summary>
  public ModelData_Vector2dList(ModelData_Vector2d[] theElements) : this() {
    foreach (ModelData_Vector2d element in theElements) {
      Add(element);
    }
  }

}

}
