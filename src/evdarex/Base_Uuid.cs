/*
 * Internal wrapper around a native UUID that reads back one byte at a time through Value and
 * reports emptiness through IsNull. Outside the raw-pointer constructor, the only public way to
 * build one is from a byte array. That constructor first wraps the bytes in a Base_UuidData, then
 * creates the native UUID through the private data constructor, which rethrows any native error.
 */
namespace evdarex {

using global::System;
using global::System.Collections;
using global::System.Runtime.InteropServices;

internal class Base_Uuid : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Base_Uuid(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(Base_Uuid obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_Uuid() {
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
          EvdaRexCorePINVOKE.delete_Base_Uuid(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Private, so callers outside the class cannot create a UUID without data.
  /// </summary>
  private Base_Uuid() : this(EvdaRexCorePINVOKE.new_Base_Uuid__SWIG_0(), true) {
  }

  private Base_Uuid(Base_UuidData theData) : this(EvdaRexCorePINVOKE.new_Base_Uuid__SWIG_1(Base_UuidData.getCPtr(theData)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public bool IsNull() {
    bool ret = EvdaRexCorePINVOKE.Base_Uuid_IsNull(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The index goes to the native side unchanged; the wrapper itself does no range check.
  /// </summary>
  public byte Value(uint theIndex) {
    byte ret = EvdaRexCorePINVOKE.Base_Uuid_Value(swigCPtr, theIndex);
    return ret;
  }

  /// <summary>
  /// Chains through the private Base_UuidData constructor, so a native construction error surfaces
  /// here as an exception.
  /// </summary>
  public Base_Uuid(byte[] theBytes) : this(new Base_UuidData(theBytes)) {
  }

}

}
