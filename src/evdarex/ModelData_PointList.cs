/*
 * Builds a native list of 3D points. The array constructor makes an empty owned list, then appends
 * each point in array order through Add, which rethrows any pending native exception.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A native list of ModelData_Point values; built empty or from a managed array.
/// </summary>
public class ModelData_PointList : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_PointList(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_PointList obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_PointList() {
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
          EvdaRexCorePINVOKE.delete_ModelData_PointList(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_PointList() : this(EvdaRexCorePINVOKE.new_ModelData_PointList(), true) {
  }

  public void Add(ModelData_Point theElement) {
    // A null point becomes a zero handle. Checking the pending exception right after the call
    // means a failed append throws here instead of being silently lost.
    EvdaRexCorePINVOKE.ModelData_PointList_Add(swigCPtr, ModelData_Point.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// An empty array gives an empty list, and a null array throws when foreach starts.
  /// </summary>
  public ModelData_PointList(ModelData_Point[] theElements) : this() {
    foreach (ModelData_Point element in theElements) {
      Add(element);
    }
  }

}

}
