/*
 * Gives C# access to a native planar Bezier curve. It is built from 2D poles, with or without pole
 * weights, and answers degree, pole count, single poles and weights; Cast obtains one from a
 * ModelData_Curve2d. Calls go straight to the native library through this wrapper's own handle,
 * while the ModelData_Curve2d base keeps an upcast handle to the same object. Disposal deletes the
 * native curve here and then lets the base clear its handle.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {
public class ModelData_BezierCurve2d : ModelData_Curve2d {
  /// <summary>
  /// Handle to the Bezier view of the native object; it is zeroed once disposed, after which calls
  /// pass a zero pointer.
  /// </summary>
  private HandleRef swigCPtr;

  public ModelData_BezierCurve2d(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_BezierCurve2d_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_BezierCurve2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        // swigCMemOwn is the base's protected field, so setting it false here makes the later
        // base.Dispose skip its own delete.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BezierCurve2d(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public int Degree() {
    int ret = EvdaRexCorePINVOKE.ModelData_BezierCurve2d_Degree(swigCPtr);
    return ret;
  }

  public int NumberOfPoles() {
    int ret = EvdaRexCorePINVOKE.ModelData_BezierCurve2d_NumberOfPoles(swigCPtr);
    return ret;
  }

  public ModelData_Point2d Pole(int theIndex) {
    // The returned point owns what the native call produced and deletes it when that point is
    // disposed or finalized.
    ModelData_Point2d ret = new ModelData_Point2d(EvdaRexCorePINVOKE.ModelData_BezierCurve2d_Pole(swigCPtr, theIndex), true);
    return ret;
  }

  public double Weight(int theIndex) {
    double ret = EvdaRexCorePINVOKE.ModelData_BezierCurve2d_Weight(swigCPtr, theIndex);
    return ret;
  }

  public static ModelData_BezierCurve2d Cast(ModelData_Curve2d theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_BezierCurve2d_Cast(ModelData_Curve2d.getCPtr(theBase));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_BezierCurve2d(cPtr, true);
  }

  public ModelData_BezierCurve2d(ModelData_Point2dList thePoles) : this(EvdaRexCorePINVOKE.new_ModelData_BezierCurve2d__SWIG_0(ModelData_Point2dList.getCPtr(thePoles)), true) {
    // A failure inside the native constructor is recorded as pending and rethrown here, after
    // this(...) has already wrapped the returned pointer.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_BezierCurve2d(ModelData_Point2dList thePoles, ModelData_DoubleList thePoleWeights) : this(EvdaRexCorePINVOKE.new_ModelData_BezierCurve2d__SWIG_1(ModelData_Point2dList.getCPtr(thePoles), ModelData_DoubleList.getCPtr(thePoleWeights)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point2dList Poles() {
    ModelData_Point2dList ret = new ModelData_Point2dList(EvdaRexCorePINVOKE.ModelData_BezierCurve2d_Poles(swigCPtr), true);
    return ret;
  }

  public ModelData_DoubleList Weights() {
    ModelData_DoubleList ret = new ModelData_DoubleList(EvdaRexCorePINVOKE.ModelData_BezierCurve2d_Weights(swigCPtr), true);
    return ret;
  }
  //  Define C# class constructors with points and weights represented as lists.

  public ModelData_BezierCurve2d(ModelData_Point2d[] thePoles) 
  : this(new ModelData_Point2dList(thePoles)) { }

  public ModelData_BezierCurve2d(ModelData_Point2d[] thePoles, double[] thePoleWeights) 
  : this(new ModelData_Point2dList(thePoles), new ModelData_DoubleList(thePoleWeights)) { }
}
}
