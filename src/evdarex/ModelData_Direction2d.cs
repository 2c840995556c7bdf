/*
 * Two-dimensional counterpart of the 3D direction wrapper, built on the 2D double direction, with
 * transformation by a 2D transformation and the X and Y axis constants. Each constructor creates a
 * native object and owns it: a default one, a copy of another direction, or one from two
 * coordinates.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Direction2d : ModelData_Directiond2d {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base gets the upcast pointer, while swigCPtr keeps the original so that calls here reach
  /// the derived native type.
  /// </summary>
  public ModelData_Direction2d(IntPtr cPtr, bool cMemoryOwn)
      : base(EvdaRexCorePINVOKE.ModelData_Direction2d_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Direction2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Direction2d(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_Direction2d() : this(EvdaRexCorePINVOKE.new_ModelData_Direction2d__SWIG_0(), true) {
  }

  public ModelData_Direction2d(ModelData_Direction2d theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Direction2d__SWIG_1(ModelData_Direction2d.getCPtr(theOther)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// No pending-exception check follows this overload, unlike the copy constructor.
  /// </summary>
  public ModelData_Direction2d(double theX, double theY) : this(EvdaRexCorePINVOKE.new_ModelData_Direction2d__SWIG_2(theX, theY), true) {
  }

  /// <summary>
  /// Modifies this direction in place; Transformed below returns a new owning wrapper and leaves
  /// this one unchanged.
  /// </summary>
  public void Transform(ModelData_Transformation2d theTransformation) {
    EvdaRexCorePINVOKE.ModelData_Direction2d_Transform(swigCPtr, ModelData_Transformation2d.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Direction2d Transformed(ModelData_Transformation2d theTransformation) {
    ModelData_Direction2d ret = new ModelData_Direction2d(EvdaRexCorePINVOKE.ModelData_Direction2d_Transformed(swigCPtr, ModelData_Transformation2d.getCPtr(theTransformation)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// XDir and YDir wrap the returned pointer as owned, so disposing the result deletes that native
  /// object.
  /// </summary>
  public static ModelData_Direction2d XDir() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Direction2d_XDir();
    return new ModelData_Direction2d(cPtr, true);
  }

  public static ModelData_Direction2d YDir() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Direction2d_YDir();
    return new ModelData_Direction2d(cPtr, true);
  }

}

}
