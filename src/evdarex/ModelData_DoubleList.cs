/*
 * Builds a native list of doubles. The array constructor creates an empty owned list and appends
 * each value in array order, so an empty array gives an empty list and a null array throws when
 * foreach starts.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A native list of double values; built empty or from a managed array.
/// </summary>
public class ModelData_DoubleList : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_DoubleList(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_DoubleList obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_DoubleList() {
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
          EvdaRexCorePINVOKE.delete_ModelData_DoubleList(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_DoubleList() : this(EvdaRexCorePINVOKE.new_ModelData_DoubleList(), true) {
  }

  /// <summary>
  /// The value is passed by value. Unlike the Add methods that take wrapper objects, this one does
  /// not check for a pending native exception afterwards.
  /// </summary>
  public void Add(double theElement) {
    EvdaRexCorePINVOKE.ModelData_DoubleList_Add(swigCPtr, theElement);
  }

  /// <summary>
  /// this() runs first, so the native list exists and is owned before any element is appended.
  /// </summary>
  public ModelData_DoubleList(double[] theElements) : this() {
    foreach (double element in theElements) {
      Add(element);
    }
  }

}

}
