/*
 * Wraps a native SLDE reader parameters object for use through Base_ReaderParameters, to which the
 * constructor hands the pointer from the upcast call. Disposal runs in this class first, clearing
 * its own pointer, and then in the base, all inside one lock on this object.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters of the SLDE reader.
/// </summary>
public class SLDE_ReaderParameters : Base_ReaderParameters {
  private HandleRef swigCPtr;

  public SLDE_ReaderParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.SLDE_ReaderParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(SLDE_ReaderParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_SLDE_ReaderParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public SLDE_ReaderParameters() : this(EvdaRexCorePINVOKE.new_SLDE_ReaderParameters(), true) {
  }

}

}
