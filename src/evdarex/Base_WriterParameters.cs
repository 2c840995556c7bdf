/*
 * Wraps a native writer-parameters object and offers only pointer access and lifetime handling.
 * The per-format writer parameter classes derive from it and reuse its ownership flag.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters common to every writer.
/// </summary>
public class Base_WriterParameters : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Base_WriterParameters(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(Base_WriterParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_WriterParameters() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Derived classes delete their native object first and clear swigCMemOwn, so when they call this
  /// method it only zeroes the base pointer.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_Base_WriterParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

}

}
