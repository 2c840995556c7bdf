/*
 * Wraps a native STEP reader parameters object on top of Base_ReaderParameters, which holds the
 * upcast pointer while this class holds the original. getCPtr returns that original pointer, or a
 * zero handle for null; disposal deletes the native object only when owned, then disposes the
 * base.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters of the STEP reader.
/// </summary>
public class STEP_ReaderParameters : Base_ReaderParameters {
  private HandleRef swigCPtr;

  public STEP_ReaderParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.STEP_ReaderParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(STEP_ReaderParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_STEP_ReaderParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public STEP_ReaderParameters() : this(EvdaRexCorePINVOKE.new_STEP_ReaderParameters(), true) {
  }

}

}
