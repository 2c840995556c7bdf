/*
 * Wraps a native Bezier curve so C# code can build one from poles, with or without weights, read
 * its degree, poles and weights, and downcast a general curve to it. The wrapper holds a handle to
 * the Bezier object itself, while the ModelData_Curve base holds the upcast handle; both share the
 * base's ownership flag. Native errors raised while constructing surface as exceptions right after
 * the native call returns.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {
public class ModelData_BezierCurve : ModelData_Curve {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base receives the upcast pointer, so inherited curve methods act on the same native object
  /// through its base view.
  /// </summary>
  public ModelData_BezierCurve(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_BezierCurve_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_BezierCurve obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // Clearing the shared base flag before deleting keeps base.Dispose from deleting the
          // object a second time; base.Dispose then only zeroes its own handle.
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BezierCurve(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public int Degree() {
    int ret = EvdaRexCorePINVOKE.ModelData_BezierCurve_Degree(swigCPtr);
    return ret;
  }

  public int NumberOfPoles() {
    int ret = EvdaRexCorePINVOKE.ModelData_BezierCurve_NumberOfPoles(swigCPtr);
    return ret;
  }

  public ModelData_Point Pole(int theIndex) {
    ModelData_Point ret = new ModelData_Point(EvdaRexCorePINVOKE.ModelData_BezierCurve_Pole(swigCPtr, theIndex), true);
    return ret;
  }

  public double Weight(int theIndex) {
    double ret = EvdaRexCorePINVOKE.ModelData_BezierCurve_Weight(swigCPtr, theIndex);
    return ret;
  }

  public static ModelData_BezierCurve Cast(ModelData_Curve theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_BezierCurve_Cast(ModelData_Curve.getCPtr(theBase));
    // A zero pointer from the native cast means the curve is not a Bezier curve, and null is
    // returned instead of a wrapper.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_BezierCurve(cPtr, true);
  }

  public ModelData_BezierCurve(ModelData_PointList thePoles) : this(EvdaRexCorePINVOKE.new_ModelData_BezierCurve__SWIG_0(ModelData_PointList.getCPtr(thePoles)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_BezierCurve(ModelData_PointList thePoles, ModelData_DoubleList thePoleWeights) : this(EvdaRexCorePINVOKE.new_ModelData_BezierCurve__SWIG_1(ModelData_PointList.getCPtr(thePoles), ModelData_DoubleList.getCPtr(thePoleWeights)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_PointList Poles() {
    ModelData_PointList ret = new ModelData_PointList(EvdaRexCorePINVOKE.ModelData_BezierCurve_Poles(swigCPtr), true);
    return ret;
  }

  public ModelData_DoubleList Weights() {
    ModelData_DoubleList ret = new ModelData_DoubleList(EvdaRexCorePINVOKE.ModelData_BezierCurve_Weights(swigCPtr), true);
    return ret;
  }
  //  Define C# class constructors with points and weights represented as lists.

  public ModelData_BezierCurve(ModelData_Point[] thePoles) 
  : this(new ModelData_PointList(thePoles)) { }

  /// <summary>
  /// Both arrays are turned into list wrappers and handed to the list constructor, so its
  /// pending-exception check also covers this path.
  /// </summary>
  public ModelData_BezierCurve(ModelData_Point[] thePoles, double[] thePoleWeights) 
  : this(new ModelData_PointList(thePoles), new ModelData_DoubleList(thePoleWeights)) { }
}
}
