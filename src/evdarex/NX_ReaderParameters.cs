/*
 * Wraps a native NX reader parameters object and passes the upcast pointer to
 * Base_ReaderParameters, keeping its own pointer for the NX-specific delete. Dispose(bool) clears
 * this level's handle first, then calls the base Dispose under the same lock.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters of the NX reader.
/// </summary>
public class NX_ReaderParameters : Base_ReaderParameters {
  private HandleRef swigCPtr;

  public NX_ReaderParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.NX_ReaderParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(NX_ReaderParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_NX_ReaderParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Passing true makes this wrapper the owner of the new native object, so its disposal deletes
  /// it.
  /// </summary>
  public NX_ReaderParameters() : this(EvdaRexCorePINVOKE.new_NX_ReaderParameters(), true) {
  }

}

}
