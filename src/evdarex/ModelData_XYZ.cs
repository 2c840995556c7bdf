/*
 * Wraps a native coordinate triple as a ModelData_XYZd; the parameterless constructor allocates an
 * owned native object, and the base supplies the coordinate accessors.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The default coordinate triple; it shares the ownership flag with its base.
/// </summary>
public class ModelData_XYZ : ModelData_XYZd {
  private HandleRef swigCPtr;

  public ModelData_XYZ(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_XYZ_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_XYZ obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The shared flag is cleared before base.Dispose, so the base sees the triple as no longer
  /// owned.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_XYZ(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_XYZ() : this(EvdaRexCorePINVOKE.new_ModelData_XYZ(), true) {
  }

}

}
