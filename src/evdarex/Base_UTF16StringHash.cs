/*
 * Wraps a native hasher for Base_UTF16String. Apply passes the string's handle, or a zero pointer
 * for null, and returns the native uint hash, rethrowing any native error recorded during the
 * call. Base_UTF16String.GetHashCode creates one hasher for each hash request, and the hasher owns
 * and frees its native object through the shared Dispose pattern.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class Base_UTF16StringHash : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Base_UTF16StringHash(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(Base_UTF16StringHash obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_UTF16StringHash() {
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
          EvdaRexCorePINVOKE.delete_Base_UTF16StringHash(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Returns the unsigned hash; conversion to int is left to the caller.
  /// </summary>
  public uint Apply(Base_UTF16String theValue) {
    uint ret = EvdaRexCorePINVOKE.Base_UTF16StringHash_Apply(swigCPtr, Base_UTF16String.getCPtr(theValue));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Creates a new native hasher owned by this wrapper.
  /// </summary>
  public Base_UTF16StringHash() : this(EvdaRexCorePINVOKE.new_Base_UTF16StringHash(), true) {
  }

}

}
