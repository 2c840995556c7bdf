/*
 * Holds a native OBJ reader parameters object: the base class keeps the pointer returned by the
 * upcast call and this class keeps the original one. swigCMemOwn is inherited, so one flag decides
 * whether delete_OBJ_ReaderParameters runs, after which the base Dispose follows.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters of the OBJ reader.
/// </summary>
public class OBJ_ReaderParameters : Base_ReaderParameters {
  private HandleRef swigCPtr;

  public OBJ_ReaderParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.OBJ_ReaderParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(OBJ_ReaderParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_OBJ_ReaderParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Creates the native object and marks this wrapper as its owner.
  /// </summary>
  public OBJ_ReaderParameters() : this(EvdaRexCorePINVOKE.new_OBJ_ReaderParameters(), true) {
  }

}

}
