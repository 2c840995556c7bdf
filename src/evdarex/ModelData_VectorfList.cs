/*
 * Builds a native list of float vectors: the parameterless constructor allocates an owned empty
 * list, and the array constructor chains to it and then appends each element in order through Add.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A native list of ModelData_Vectorf values; built empty or from a managed array.
/// </summary>
public class ModelData_VectorfList : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_VectorfList(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_VectorfList obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_VectorfList() {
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
          EvdaRexCorePINVOKE.delete_ModelData_VectorfList(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_VectorfList() : this(EvdaRexCorePINVOKE.new_ModelData_VectorfList(), true) {
  }

  /// <summary>
  /// The element's handle is passed, zero for null; any exception the native side left pending is
  /// thrown here, so the array constructor stops at the failing element with earlier ones already
  /// added.
  /// </summary>
  public void Add(ModelData_Vectorf theElement) {
    EvdaRexCorePINVOKE.ModelData_VectorfList_Add(swigCPtr, ModelData_Vectorf.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Passing a null array throws NullReferenceException from foreach; an empty array leaves the
  /// list empty.
  /// </summary>
  public ModelData_VectorfList(ModelData_Vectorf[] theElements) : this() {
    foreach (ModelData_Vectorf element in theElements) {
      Add(element);
    }
  }

}

}
