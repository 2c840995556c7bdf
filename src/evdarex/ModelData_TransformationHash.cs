/*
 * Hashes a transformation by calling into native code; the hasher itself is a native object that
 * this wrapper allocates in its parameterless constructor and deletes when disposed.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Hashes a transformation by value, so equal transformations hash equally.
/// </summary>
public class ModelData_TransformationHash : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_TransformationHash(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_TransformationHash obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_TransformationHash() {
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
          EvdaRexCorePINVOKE.delete_ModelData_TransformationHash(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_TransformationHash() : this(EvdaRexCorePINVOKE.new_ModelData_TransformationHash(), true) {
  }

  /// <summary>
  /// Passes the transformation's handle, or a zero handle for null, and returns the native 32-bit
  /// result; if the native side left an exception pending, it is thrown here instead of returning a
  /// value.
  /// </summary>
  public uint Apply(ModelData_Transformation theTransformation) {
    uint ret = EvdaRexCorePINVOKE.ModelData_TransformationHash_Apply(swigCPtr, ModelData_Transformation.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
