/*
 * Builds a native list of ints. The array constructor creates an empty owned list, then appends
 * the values in array order, so an empty array yields an empty list and a null array throws when
 * foreach starts.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A native list of int values; built empty or from a managed array.
/// </summary>
public class ModelData_IntList : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_IntList(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_IntList obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_IntList() {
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
          EvdaRexCorePINVOKE.delete_ModelData_IntList(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_IntList() : this(EvdaRexCorePINVOKE.new_ModelData_IntList(), true) {
  }

  public void Add(int theElement) {
    // Values go by value and no pending native exception is checked afterwards, unlike the list
    // Add methods that take wrappers.
    EvdaRexCorePINVOKE.ModelData_IntList_Add(swigCPtr, theElement);
  }

  /// <summary>
  /// Chaining to this() creates and owns the native list before the loop adds anything.
  /// </summary>
  public ModelData_IntList(int[] theElements) : this() {
    foreach (int element in theElements) {
      Add(element);
    }
  }

}

}
