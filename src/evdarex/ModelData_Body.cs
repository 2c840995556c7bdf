/*
 * Wraps a native body shape: Create builds one from a shape, Cast reinterprets a shape as a body,
 * and Append adds a shape to it. Both factories map a zero native pointer to null and otherwise
 * return an owning wrapper.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Body : ModelData_Shape {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base shape keeps the upcast pointer and this class keeps the body pointer, and Dispose
  /// releases this side first, then the base.
  /// </summary>
  public ModelData_Body(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Body_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Body obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Body(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_BodyType BodyType() {
    ModelData_BodyType ret = (ModelData_BodyType)EvdaRexCorePINVOKE.ModelData_Body_BodyType(swigCPtr);
    return ret;
  }

  static public ModelData_Body Create(ModelData_Shape theShape) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Body_Create(ModelData_Shape.getCPtr(theShape));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Body(cPtr, true);
  }

  /// <summary>
  /// The result is the native call's success flag, passed back unchanged.
  /// </summary>
  public bool Append(ModelData_Shape theShape) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Body_Append(swigCPtr, ModelData_Shape.getCPtr(theShape));
    return ret;
  }

  static public ModelData_Body Cast(ModelData_Shape theShape) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Body_Cast__SWIG_0(ModelData_Shape.getCPtr(theShape));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Body(cPtr, true);
  }

}
}
