/*
 * Builds a native colour list from managed code. The array constructor first creates an empty
 * owned list, then appends the elements one by one through Add in array order, so index order is
 * kept.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A native list of ModelData_Color values; built empty or from a managed array.
/// </summary>
public class ModelData_ColorList : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_ColorList(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_ColorList obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_ColorList() {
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
          EvdaRexCorePINVOKE.delete_ModelData_ColorList(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_ColorList() : this(EvdaRexCorePINVOKE.new_ModelData_ColorList(), true) {
  }

  /// <summary>
  /// Passes the colour's handle, which is zero for a null element. Any exception the native call
  /// left pending is then rethrown here, so a failed append surfaces at this point.
  /// </summary>
  public void Add(ModelData_Color theElement) {
    EvdaRexCorePINVOKE.ModelData_ColorList_Add(swigCPtr, ModelData_Color.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// An empty array gives an empty list. A null array throws as soon as foreach starts, and an
  /// exception from any Add stops the loop at that element.
  /// </summary>
  public ModelData_ColorList(ModelData_Color[] theElements) : this() {
    foreach (ModelData_Color element in theElements) {
      Add(element);
    }
  }

}

}
