/*
 * Holds a native BIM visitor handle and has no managed base class. The finalizer and Dispose()
 * both lead into Dispose(bool), which deletes the native visitor only when this wrapper owns it.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Visits the elements of a BIM model.
/// </summary>
public class ModelData_BIMVisitor : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_BIMVisitor(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_BIMVisitor obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs only if Dispose() was never called, because Dispose() suppresses finalization. In that
  /// case disposing is false.
  /// </summary>
  ~ModelData_BIMVisitor() {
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
          EvdaRexCorePINVOKE.delete_ModelData_BIMVisitor(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

}

}
