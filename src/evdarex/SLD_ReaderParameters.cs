/*
 * Wraps a native SLD reader parameters object; default construction creates one and owns it, while
 * the pointer constructor takes an existing pointer and an ownership flag. The base receives the
 * upcast pointer, and this class's Dispose deletes through its own pointer before delegating to
 * the base.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters of the SLD reader.
/// </summary>
public class SLD_ReaderParameters : Base_ReaderParameters {
  private HandleRef swigCPtr;

  public SLD_ReaderParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.SLD_ReaderParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(SLD_ReaderParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_SLD_ReaderParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public SLD_ReaderParameters() : this(EvdaRexCorePINVOKE.new_SLD_ReaderParameters(), true) {
  }

}

}
