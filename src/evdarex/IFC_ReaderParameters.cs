/*
 * Wraps a native IFC reader-parameters object on top of Base_ReaderParameters. The base holds the
 * upcast pointer and this class holds the original, and disposal uses the IFC-specific delete.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters of the IFC reader.
/// </summary>
public class IFC_ReaderParameters : Base_ReaderParameters {
  private HandleRef swigCPtr;

  public IFC_ReaderParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.IFC_ReaderParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(IFC_ReaderParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Clears swigCMemOwn before the IFC-specific delete and before base.Dispose, so the base sees
  /// the object as no longer owned.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_IFC_ReaderParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public IFC_ReaderParameters() : this(EvdaRexCorePINVOKE.new_IFC_ReaderParameters(), true) {
  }

}

}
