/*
 * Wraps a native STEP writer parameters object, the type STEP_Writer.SetParameters takes.
 * Base_WriterParameters holds the upcast pointer; this class holds the original, deletes the
 * native object on disposal only while swigCMemOwn is set, and then lets the base dispose.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters of the STEP writer.
/// </summary>
public class STEP_WriterParameters : Base_WriterParameters {
  private HandleRef swigCPtr;

  public STEP_WriterParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.STEP_WriterParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(STEP_WriterParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_STEP_WriterParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public STEP_WriterParameters() : this(EvdaRexCorePINVOKE.new_STEP_WriterParameters(), true) {
  }

}

}
