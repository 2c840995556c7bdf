/*
 * Wraps native writer parameters as Base_WriterParameters; the parameterless constructor allocates
 * an owned native object, and Dispose deletes it through this class's own pointer.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Parameters of the model writer.
/// </summary>
public class ModelData_WriterParameters : Base_WriterParameters {
  private HandleRef swigCPtr;

  public ModelData_WriterParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_WriterParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(ModelData_WriterParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The ownership flag is shared with the base and cleared here first, so base.Dispose sees the
  /// object as not owned.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_WriterParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_WriterParameters() : this(EvdaRexCorePINVOKE.new_ModelData_WriterParameters(), true) {
  }

}

}
