/*
 * Wraps a native STEP writer on top of Base_Writer, which gets the upcast pointer; the default
 * constructor makes a native writer this wrapper owns. Disposal deletes it only while owned, then
 * disposes the base under the same lock.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Writes a model as STEP.
/// </summary>
public class STEP_Writer : Base_Writer {
  private HandleRef swigCPtr;

  public STEP_Writer(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.STEP_Writer_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(STEP_Writer obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_STEP_Writer(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public STEP_Writer() : this(EvdaRexCorePINVOKE.new_STEP_Writer(), true) {
  }

  public void SetParameters(STEP_WriterParameters theParameters) {
    EvdaRexCorePINVOKE.STEP_Writer_SetParameters(swigCPtr, STEP_WriterParameters.getCPtr(theParameters));
    // An error left pending by the native call is rethrown here, right after the call, as the
    // exception SWIGPendingException holds.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

}

}
