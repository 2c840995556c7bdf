/*
 * Wraps a native 3D direction built on the double-precision direction type, adding transformation
 * and the three axis constants. Each constructor calls a different native overload and owns the
 * result. The base receives an upcast pointer, and this class keeps the original pointer for its
 * own calls. Transform changes this direction in place, while Transformed returns a new owning
 * wrapper.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Direction : ModelData_Directiond {
  private HandleRef swigCPtr;

  public ModelData_Direction(IntPtr cPtr, bool cMemoryOwn)
      : base(EvdaRexCorePINVOKE.ModelData_Direction_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Direction obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Direction(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_Direction() : this(EvdaRexCorePINVOKE.new_ModelData_Direction__SWIG_0(), true) {
  }

  /// <summary>
  /// Copies theOther on the native side. A native error is recorded as pending and rethrown here
  /// after the wrapper is built.
  /// </summary>
  public ModelData_Direction(ModelData_Direction theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Direction__SWIG_1(ModelData_Direction.getCPtr(theOther)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Direction(double theX, double theY, double theZ) : this(EvdaRexCorePINVOKE.new_ModelData_Direction__SWIG_2(theX, theY, theZ), true) {
  }

  public void Transform(ModelData_Transformation theTransformation) {
    EvdaRexCorePINVOKE.ModelData_Direction_Transform(swigCPtr, ModelData_Transformation.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The result wrapper is created before the pending-exception check. On a native error the
  /// exception is thrown and that wrapper is left for the finalizer to release.
  /// </summary>
  public ModelData_Direction Transformed(ModelData_Transformation theTransformation) {
    ModelData_Direction ret = new ModelData_Direction(EvdaRexCorePINVOKE.ModelData_Direction_Transformed(swigCPtr, ModelData_Transformation.getCPtr(theTransformation)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The returned wrapper owns its pointer and deletes it on disposal; no pending-exception check
  /// follows this call.
  /// </summary>
  public static ModelData_Direction XDir() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Direction_XDir();
    return new ModelData_Direction(cPtr, true);
  }

  public static ModelData_Direction YDir() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Direction_YDir();
    return new ModelData_Direction(cPtr, true);
  }

  public static ModelData_Direction ZDir() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Direction_ZDir();
    return new ModelData_Direction(cPtr, true);
  }

}

}
