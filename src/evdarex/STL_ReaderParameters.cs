/*
 * Wraps a native STL reader parameters object, sharing the inherited ownership flag with
 * Base_ReaderParameters, which receives the upcast pointer. Dispose(bool) zeroes this class's
 * handle, deleting the native object first if owned, and then calls the base Dispose within the
 * same lock.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters of the STL reader.
/// </summary>
public class STL_ReaderParameters : Base_ReaderParameters {
  private HandleRef swigCPtr;

  public STL_ReaderParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.STL_ReaderParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(STL_ReaderParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_STL_ReaderParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public STL_ReaderParameters() : this(EvdaRexCorePINVOKE.new_STL_ReaderParameters(), true) {
  }

}

}
