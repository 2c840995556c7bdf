/*
 * Wraps a native object reached through EvdaRexCorePINVOKE: swigCPtr holds the pointer and
 * swigCMemOwn records whether this wrapper must delete it. Dispose or the finalizer deletes the
 * object only when it is owned. The flag is cleared before the delete and the pointer is zeroed
 * after it, so the native delete runs at most once.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// An external file that a reader could not find.
/// </summary>
public class Base_MissingExternalReference : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Base_MissingExternalReference(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(Base_MissingExternalReference obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_MissingExternalReference() {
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
          EvdaRexCorePINVOKE.delete_Base_MissingExternalReference(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

}

}
