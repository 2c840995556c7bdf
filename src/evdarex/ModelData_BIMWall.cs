/*
 * Wraps a native wall so managed code can create it, copy it with a transformation and query it,
 * and each method forwards swigCPtr to a native entry point. The base class holds an upcast
 * pointer to the same object, and Dispose clears the wall side before passing on to the base.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_BIMWall : ModelData_BIMConstructionElement {
  private HandleRef swigCPtr;

  public ModelData_BIMWall(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_BIMWall_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_BIMWall obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs under a lock. A zeroed handle turns repeat calls into no-ops, and swigCMemOwn is cleared
  /// before the delete, so the native wall is freed at most once and never by a non-owning wrapper.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BIMWall(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public enum SubType {
    Undefined,
    Movable,
    Parapet,
    Partitioning,
    PlumbingWall,
    RetainingWall,
    Shear,
    SolidWall,
    Standard,
    WaveWall
  }

  public ModelData_BIMWall() : this(EvdaRexCorePINVOKE.new_ModelData_BIMWall__SWIG_0(), true) {
  }

  public ModelData_BIMWall(ModelData_BIMWall thePrototype, ModelData_Transformation theTransformation) : this(EvdaRexCorePINVOKE.new_ModelData_BIMWall__SWIG_1(ModelData_BIMWall.getCPtr(thePrototype), ModelData_Transformation.getCPtr(theTransformation)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public SubType GetSubType() {
    SubType ret = (SubType)EvdaRexCorePINVOKE.ModelData_BIMWall_GetSubType(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The enum is sent as its ordinal, so Shear goes across as 6 and Undefined as 0.
  /// </summary>
  public void SetSubType(SubType theSubType) {
    EvdaRexCorePINVOKE.ModelData_BIMWall_SetSubType(swigCPtr, (int)theSubType);
  }

  public static bool CompareType(ModelData_BIMBaseObject theElement) {
    bool ret = EvdaRexCorePINVOKE.ModelData_BIMWall_CompareType(ModelData_BIMBaseObject.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
}
