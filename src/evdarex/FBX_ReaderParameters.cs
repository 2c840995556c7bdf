/*
 * Wraps a native FBX reader-parameters object on top of Base_ReaderParameters. The base gets the
 * upcast pointer and this class keeps the original for its own delete.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters of the FBX reader.
/// </summary>
public class FBX_ReaderParameters : Base_ReaderParameters {
  private HandleRef swigCPtr;

  public FBX_ReaderParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.FBX_ReaderParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(FBX_ReaderParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Clears swigCMemOwn before deleting through the FBX-specific function and before base.Dispose
  /// runs, so the object is not deleted a second time as owned.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_FBX_ReaderParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public FBX_ReaderParameters() : this(EvdaRexCorePINVOKE.new_FBX_ReaderParameters(), true) {
  }

}

}
