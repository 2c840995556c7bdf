/*
 * Wraps a native FBX writer on top of Base_Writer, which holds the upcast pointer used by Transfer
 * and WriteFile. This class keeps the original pointer for SetParameters and for its own delete.
 * The parameterless constructor creates a native writer that this wrapper owns.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Writes a model as FBX.
/// </summary>
public class FBX_Writer : Base_Writer {
  private HandleRef swigCPtr;

  public FBX_Writer(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.FBX_Writer_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(FBX_Writer obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_FBX_Writer(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public FBX_Writer() : this(EvdaRexCorePINVOKE.new_FBX_Writer(), true) {
  }

  /// <summary>
  /// Passes only the parameters' pointer, and a null argument becomes a zero pointer. A native
  /// error is rethrown here.
  /// </summary>
  public void SetParameters(FBX_WriterParameters theParameters) {
    EvdaRexCorePINVOKE.FBX_Writer_SetParameters(swigCPtr, FBX_WriterParameters.getCPtr(theParameters));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

}

}
