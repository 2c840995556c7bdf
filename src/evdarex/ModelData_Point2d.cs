/*
 * Wraps a native 2D point as a subclass of ModelData_Point2dd, adding construction from 2D
 * coordinate types, an origin factory and transformation by a ModelData_Transformation2d. Native
 * calls go through EvdaRexCorePINVOKE with this object's pointer. Those that accept wrapper
 * arguments then test SWIGPendingException and rethrow any error raised natively.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Point2d : ModelData_Point2dd {
  private HandleRef swigCPtr;

  /// <summary>
  /// Two handles point to one native object: the upcast one lives in the base, and the one built
  /// here is used by this class's own calls.
  /// </summary>
  public ModelData_Point2d(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Point2d_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Point2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    // Deletion happens here only if this wrapper owns the object. The flag is cleared first so the
    // later base.Dispose call does not delete it again.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Point2d(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_Point2d() : this(EvdaRexCorePINVOKE.new_ModelData_Point2d__SWIG_0(), true) {
  }

  public ModelData_Point2d(ModelData_XY theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Point2d__SWIG_1(ModelData_XY.getCPtr(theOther)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point2d(ModelData_XYd theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Point2d__SWIG_2(ModelData_XYd.getCPtr(theOther)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point2d(ModelData_Point2dd theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Point2d__SWIG_3(ModelData_Point2dd.getCPtr(theOther)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point2d(double theX, double theY) : this(EvdaRexCorePINVOKE.new_ModelData_Point2d__SWIG_4(theX, theY), true) {
  }

  public static ModelData_Point2d Origin() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Point2d_Origin();
    return new ModelData_Point2d(cPtr, true);
  }

  /// <summary>
  /// Returns nothing, so any effect shows up in this point; Transformed below instead wraps the
  /// native result as a new owned point.
  /// </summary>
  public void Transform(ModelData_Transformation2d theTransformation) {
    EvdaRexCorePINVOKE.ModelData_Point2d_Transform(swigCPtr, ModelData_Transformation2d.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point2d Transformed(ModelData_Transformation2d theTransformation) {
    ModelData_Point2d ret = new ModelData_Point2d(EvdaRexCorePINVOKE.ModelData_Point2d_Transformed(swigCPtr, ModelData_Transformation2d.getCPtr(theTransformation)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
