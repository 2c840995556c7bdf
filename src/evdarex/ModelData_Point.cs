/*
 * Wraps a native 3D point in a managed class that extends ModelData_Pointd, adding construction
 * from other coordinate types, an origin factory and transformation. Every call passes the stored
 * native pointer to EvdaRexCorePINVOKE. Calls that take object arguments then check for a pending
 * native exception and rethrow it here.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Point : ModelData_Pointd {
  /// <summary>
  /// Handle to this wrapper's own native pointer; the base class holds a separately upcast handle
  /// to the same object.
  /// </summary>
  private HandleRef swigCPtr;

  /// <summary>
  /// The base receives the upcast pointer, while this class keeps the original one for the calls it
  /// makes itself.
  /// </summary>
  public ModelData_Point(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Point_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Point obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    // This runs before base.Dispose. Clearing swigCMemOwn here means the base sees false and only
    // clears its handle, so the native object is deleted once.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Point(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_Point() : this(EvdaRexCorePINVOKE.new_ModelData_Point__SWIG_0(), true) {
  }

  public ModelData_Point(ModelData_XYZ theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Point__SWIG_1(ModelData_XYZ.getCPtr(theOther)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point(ModelData_XYZd theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Point__SWIG_2(ModelData_XYZd.getCPtr(theOther)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point(ModelData_Pointd theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Point__SWIG_3(ModelData_Pointd.getCPtr(theOther)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point(double theX, double theY, double theZ) : this(EvdaRexCorePINVOKE.new_ModelData_Point__SWIG_4(theX, theY, theZ), true) {
  }

  public static ModelData_Point Origin() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Point_Origin();
    // The returned pointer is wrapped with ownership, so disposing the result deletes that native
    // object.
    return new ModelData_Point(cPtr, true);
  }

  public void Transform(ModelData_Transformation theTransformation) {
    EvdaRexCorePINVOKE.ModelData_Point_Transform(swigCPtr, ModelData_Transformation.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point Transformed(ModelData_Transformation theTransformation) {
    ModelData_Point ret = new ModelData_Point(EvdaRexCorePINVOKE.ModelData_Point_Transformed(swigCPtr, ModelData_Transformation.getCPtr(theTransformation)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
