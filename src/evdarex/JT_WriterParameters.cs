/*
 * Wraps a native JT writer-parameters object on top of Base_WriterParameters. The base keeps the
 * upcast pointer and this class keeps the original for its own delete.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters of the JT writer.
/// </summary>
public class JT_WriterParameters : Base_WriterParameters {
  private HandleRef swigCPtr;

  public JT_WriterParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.JT_WriterParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(JT_WriterParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The base finalizer also reaches this override. After the JT-specific delete the flag is false,
  /// so base.Dispose only zeroes its pointer.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_JT_WriterParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public JT_WriterParameters() : this(EvdaRexCorePINVOKE.new_JT_WriterParameters(), true) {
  }

}

}
