/*
 * Wraps a native UUID object. The byte-array constructor has the native side build the object and
 * gives this wrapper ownership, so disposal or finalization deletes it. The pointer constructor
 * wraps an existing object and deletes it only when cMemoryOwn is true.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The 16 raw bytes of a UUID, copied to the native side.
/// </summary>
public class Base_UuidData : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Base_UuidData(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(Base_UuidData obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_UuidData() {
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
          EvdaRexCorePINVOKE.delete_Base_UuidData(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// The array is handed to the native constructor as it is.
  /// </summary>
  public Base_UuidData(byte[] theBytes) : this(EvdaRexCorePINVOKE.new_Base_UuidData(theBytes), true) {
  }

}

}
