/*
 * Wraps a native CAT reader-parameters object on top of Base_ReaderParameters. The constructor
 * gives the base a pointer converted by CAT_ReaderParameters_SWIGUpcast and keeps the original in
 * its own swigCPtr.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters of the CAT reader.
/// </summary>
public class CAT_ReaderParameters : Base_ReaderParameters {
  private HandleRef swigCPtr;

  public CAT_ReaderParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.CAT_ReaderParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(CAT_ReaderParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Deletes through the CAT-specific native function and clears swigCMemOwn before base.Dispose
  /// runs, so the base sees the object as no longer owned.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_CAT_ReaderParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public CAT_ReaderParameters() : this(EvdaRexCorePINVOKE.new_CAT_ReaderParameters(), true) {
  }

}

}
