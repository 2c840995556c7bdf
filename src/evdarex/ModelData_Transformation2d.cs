/*
 * Owns a native 2D transformation: the parameterless constructor allocates a new native object,
 * and Dispose or the finalizer deletes it at most once.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// An affine 2D transformation.
/// </summary>
public class ModelData_Transformation2d : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_Transformation2d(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Transformation2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Transformation2d() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Zeroing the handle after the delete makes later calls pass a null pointer rather than a freed
  /// one.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Transformation2d(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Whatever is allocated here is owned by the wrapper; the pointer constructor leaves ownership
  /// to the caller.
  /// </summary>
  public ModelData_Transformation2d() : this(EvdaRexCorePINVOKE.new_ModelData_Transformation2d(), true) {
  }

}

}
