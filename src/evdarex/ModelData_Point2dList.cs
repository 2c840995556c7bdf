/*
 * Builds a native list of 2D points from managed code. The array constructor creates an empty
 * owned list and appends each point in array order through Add, which rethrows native errors.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A native list of ModelData_Point2d values; built empty or from a managed array.
/// </summary>
public class ModelData_Point2dList : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_Point2dList(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Point2dList obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Point2dList() {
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
          EvdaRexCorePINVOKE.delete_ModelData_Point2dList(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_Point2dList() : this(EvdaRexCorePINVOKE.new_ModelData_Point2dList(), true) {
  }

  public void Add(ModelData_Point2d theElement) {
    // A null point is sent as a zero handle. Any exception the native call left pending is
    // rethrown right away, so a bad element stops the loop in the array constructor at that
    // element.
    EvdaRexCorePINVOKE.ModelData_Point2dList_Add(swigCPtr, ModelData_Point2d.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// An empty array yields an empty list, and a null array throws as soon as foreach begins.
  /// </summary>
  public ModelData_Point2dList(ModelData_Point2d[] theElements) : this() {
    foreach (ModelData_Point2d element in theElements) {
      Add(element);
    }
  }

}

}
