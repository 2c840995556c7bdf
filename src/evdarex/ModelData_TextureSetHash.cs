/*
 * Wraps a native hasher that turns a ModelData_TextureSet into a uint through Apply. The
 * parameterless constructor creates and owns a native instance, which Dispose or the finalizer
 * deletes once.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_TextureSetHash : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_TextureSetHash(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_TextureSetHash obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_TextureSetHash() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Ownership is cleared before the delete and the handle is zeroed, so repeated calls do nothing.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_TextureSetHash(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public uint Apply(ModelData_TextureSet theSet) {
    // A null set is passed as a null pointer.
    uint ret = EvdaRexCorePINVOKE.ModelData_TextureSetHash_Apply(swigCPtr, ModelData_TextureSet.getCPtr(theSet));
    return ret;
  }

  public ModelData_TextureSetHash() : this(EvdaRexCorePINVOKE.new_ModelData_TextureSetHash(), true) {
  }

}

}
