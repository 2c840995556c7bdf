/*
 * Wraps a native STL writer parameters object for STL_Writer.SetParameters. Its default
 * constructor creates and owns a native object; the pointer constructor takes ownership from its
 * flag. Disposal clears this class's pointer, deleting the object if owned, before
 * Base_WriterParameters disposes.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters of the STL writer.
/// </summary>
public class STL_WriterParameters : Base_WriterParameters {
  private HandleRef swigCPtr;

  public STL_WriterParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.STL_WriterParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(STL_WriterParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_STL_WriterParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public STL_WriterParameters() : this(EvdaRexCorePINVOKE.new_STL_WriterParameters(), true) {
  }

}

}
