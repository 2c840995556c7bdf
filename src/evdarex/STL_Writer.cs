/*
 * Wraps a native STL writer built on Base_Writer; SetParameters hands it an STL_WriterParameters
 * by pointer. Disposal deletes the native writer only when this wrapper owns it, then disposes the
 * base.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Writes a model as STL.
/// </summary>
public class STL_Writer : Base_Writer {
  private HandleRef swigCPtr;

  public STL_Writer(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.STL_Writer_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(STL_Writer obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_STL_Writer(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public STL_Writer() : this(EvdaRexCorePINVOKE.new_STL_Writer(), true) {
  }

  public void SetParameters(STL_WriterParameters theParameters) {
    // A null argument reaches the native call as a zero handle.
    EvdaRexCorePINVOKE.STL_Writer_SetParameters(swigCPtr, STL_WriterParameters.getCPtr(theParameters));
    // Rethrows whatever exception the native call left pending, so failures surface in C# right
    // after the call.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

}

}
