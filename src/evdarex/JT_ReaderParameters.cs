/*
 * Wraps a native JT reader-parameters object on top of Base_ReaderParameters. The base holds the
 * upcast pointer and this class holds the original, which its delete uses.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters of the JT reader.
/// </summary>
public class JT_ReaderParameters : Base_ReaderParameters {
  private HandleRef swigCPtr;

  public JT_ReaderParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.JT_ReaderParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Hides the base getCPtr, so callers typed as this class get the original pointer rather than
  /// the upcast one.
  /// </summary>
  public new static HandleRef getCPtr(JT_ReaderParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_JT_ReaderParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public JT_ReaderParameters() : this(EvdaRexCorePINVOKE.new_JT_ReaderParameters(), true) {
  }

}

}
