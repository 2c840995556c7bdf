/*
 * Wraps a native INV reader-parameters object on top of Base_ReaderParameters. The constructor
 * gives the base the pointer from INV_ReaderParameters_SWIGUpcast and keeps the original for its
 * own calls.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters of the INV reader.
/// </summary>
public class INV_ReaderParameters : Base_ReaderParameters {
  private HandleRef swigCPtr;

  public INV_ReaderParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.INV_ReaderParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(INV_ReaderParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Deletes through the INV-specific function first, with the ownership flag already cleared, and
  /// then lets base.Dispose run.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_INV_ReaderParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public INV_ReaderParameters() : this(EvdaRexCorePINVOKE.new_INV_ReaderParameters(), true) {
  }

}

}
