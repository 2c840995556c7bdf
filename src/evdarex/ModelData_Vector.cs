/*
 * Wraps a native 3D vector as a ModelData_Vectord, so X, Y and Z come from the base; both
 * constructors allocate a new owned native vector, one default and one from three coordinates.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The default 3D vector; this subclass shares the ownership flag with its base.
/// </summary>
public class ModelData_Vector : ModelData_Vectord {
  private HandleRef swigCPtr;

  public ModelData_Vector(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Vector_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Vector obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Clearing the shared flag before base.Dispose means the base sees the vector as no longer owned
  /// and only resets its own handle.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Vector(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_Vector() : this(EvdaRexCorePINVOKE.new_ModelData_Vector__SWIG_0(), true) {
  }

  public ModelData_Vector(double theX, double theY, double theZ) : this(EvdaRexCorePINVOKE.new_ModelData_Vector__SWIG_1(theX, theY, theZ), true) {
  }

}

}
