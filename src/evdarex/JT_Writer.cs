/*
 * Wraps a native JT writer on top of Base_Writer, whose Transfer and WriteFile use the upcast
 * pointer. This class keeps the original pointer for SetParameters and for the JT-specific delete,
 * which runs before base.Dispose.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Writes a model as JT.
/// </summary>
public class JT_Writer : Base_Writer {
  private HandleRef swigCPtr;

  public JT_Writer(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.JT_Writer_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(JT_Writer obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_JT_Writer(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public JT_Writer() : this(EvdaRexCorePINVOKE.new_JT_Writer(), true) {
  }

  /// <summary>
  /// Sends only the parameters' pointer, so a null argument becomes a zero pointer. A native error
  /// is rethrown here.
  /// </summary>
  public void SetParameters(JT_WriterParameters theParameters) {
    EvdaRexCorePINVOKE.JT_Writer_SetParameters(swigCPtr, JT_WriterParameters.getCPtr(theParameters));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

}

}
