/*
 * Wraps a native solid shape, created from one shell and extended with further shells through
 * Append. Cast turns a generic shape into a solid, or null when the native cast returns no
 * pointer. Dispose frees this class's native pointer before handing off to the base shape.
 */
namespace evdarex {
using System;
using System.Runtime.InteropServices;

public class ModelData_Solid : evdarex.ModelData_Shape {
  private HandleRef swigCPtr;

  /// <summary>
  /// The upcast pointer goes to the base class, and the solid-typed pointer is kept here for
  /// solid-specific calls.
  /// </summary>
  public ModelData_Solid(global::System.IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Solid_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Solid obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      // A zero handle means the object was already disposed, so only the base Dispose still runs.
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Solid(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Builds a solid around its first shell and owns the result.
  /// </summary>
  public ModelData_Solid(evdarex.ModelData_Shell theShell) : this(EvdaRexCorePINVOKE.new_ModelData_Solid(evdarex.ModelData_Shell.getCPtr(theShell)), true) {
  }

  public bool Append(evdarex.ModelData_Shell theShell) {
    // Returns the native append result unchanged.
    bool ret = EvdaRexCorePINVOKE.ModelData_Solid_Append(swigCPtr, evdarex.ModelData_Shell.getCPtr(theShell));
    return ret;
  }

  public static evdarex.ModelData_Solid Cast(evdarex.ModelData_Shape theShape) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Solid_Cast__SWIG_0(evdarex.ModelData_Shape.getCPtr(theShape));
    // A zero result means the shape is not a solid. Any non-null result owns its pointer.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Solid(cPtr, true);
  }

}

}
