/*
 * Wraps a native shell shape, built from one face and grown by appending more faces. Cast converts
 * a generic shape handle to a shell, giving null when the native cast yields no pointer. Disposal
 * releases this class's pointer, then defers to the base shape.
 */
namespace evdarex {
using System;
using System.Runtime.InteropServices;

public class ModelData_Shell : evdarex.ModelData_Shape {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base shape holds the upcast pointer, and this field keeps the shell-typed pointer.
  /// </summary>
  public ModelData_Shell(global::System.IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Shell_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Shell obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      // Runs under the lock, so the delete and the clearing of the ownership flag happen once,
      // even with a concurrent finalizer.
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Shell(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// A new shell must start from a face and owns its native object.
  /// </summary>
  public ModelData_Shell(evdarex.ModelData_Face theFace) : this(EvdaRexCorePINVOKE.new_ModelData_Shell(evdarex.ModelData_Face.getCPtr(theFace)), true) {
  }

  public bool Append(evdarex.ModelData_Face theFace) {
    // The bool comes straight from the native append call.
    bool ret = EvdaRexCorePINVOKE.ModelData_Shell_Append(swigCPtr, evdarex.ModelData_Face.getCPtr(theFace));
    return ret;
  }

  public static evdarex.ModelData_Shell Cast(evdarex.ModelData_Shape theShape) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Shell_Cast__SWIG_0(evdarex.ModelData_Shape.getCPtr(theShape));
    // A zero result means the shape is not a shell, and null is returned.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Shell(cPtr, true);
  }

}

}
