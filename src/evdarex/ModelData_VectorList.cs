/*
 * Builds a native list of 3D vectors: an owned empty list comes from the parameterless
 * constructor, and the array constructor fills it by calling Add once per element, first to last.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A native list of ModelData_Vector values; built empty or from a managed array.
/// </summary>
public class ModelData_VectorList : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_VectorList(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_VectorList obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_VectorList() {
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
          EvdaRexCorePINVOKE.delete_ModelData_VectorList(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_VectorList() : this(EvdaRexCorePINVOKE.new_ModelData_VectorList(), true) {
  }

  /// <summary>
  /// The element is passed by handle, a zero handle for null; a pending native exception is thrown
  /// here, so a failure partway through the array constructor leaves the earlier elements in the
  /// list.
  /// </summary>
  public void Add(ModelData_Vector theElement) {
    EvdaRexCorePINVOKE.ModelData_VectorList_Add(swigCPtr, ModelData_Vector.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// A null array throws NullReferenceException from foreach; an empty one leaves the list empty.
  /// </summary>
  public ModelData_VectorList(ModelData_Vector[] theElements) : this() {
    foreach (ModelData_Vector element in theElements) {
      Add(element);
    }
  }

}

}
