/*
 * Wraps a native topological edge, which can be built from a 3D curve, a curve with a parameter
 * range, a curve bounded by two vertices, or two vertices alone. After construction the 3D curve
 * can be replaced, and 2D parameter curves can be attached for specific faces, optionally as a
 * forward and reversed pair. Queries return vertices, curves and pcurves as owning wrappers, or
 * null when native code returns a zero pointer. Cast converts a general ModelData_Shape into an
 * edge wrapper the same way.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Edge : ModelData_Shape {
  /// <summary>
  /// Edge-typed native pointer. ModelData_Shape holds the pointer produced by
  /// ModelData_Edge_SWIGUpcast.
  /// </summary>
  private HandleRef swigCPtr;

  public ModelData_Edge(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Edge_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Edge obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Edge(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// None of these constructors checks for a pending native exception, so failures during
  /// construction are not rethrown here.
  /// </summary>
  public ModelData_Edge(ModelData_Curve theCurve) : this(EvdaRexCorePINVOKE.new_ModelData_Edge__SWIG_0(ModelData_Curve.getCPtr(theCurve)), true) {
  }

  /// <summary>
  /// The first and last parameters are passed with the curve, so the native edge is built over that
  /// parameter range of the curve.
  /// </summary>
  public ModelData_Edge(ModelData_Curve theCurve, double theFirstParameter, double theLastParameter) : this(EvdaRexCorePINVOKE.new_ModelData_Edge__SWIG_1(ModelData_Curve.getCPtr(theCurve), theFirstParameter, theLastParameter), true) {
  }

  public ModelData_Edge(ModelData_Curve theCurve, ModelData_Vertex theStartVertex, ModelData_Vertex theEndVertex) : this(EvdaRexCorePINVOKE.new_ModelData_Edge__SWIG_2(ModelData_Curve.getCPtr(theCurve), ModelData_Vertex.getCPtr(theStartVertex), ModelData_Vertex.getCPtr(theEndVertex)), true) {
  }

  public ModelData_Edge(ModelData_Vertex theStartVertex, ModelData_Vertex theEndVertex) : this(EvdaRexCorePINVOKE.new_ModelData_Edge__SWIG_3(ModelData_Vertex.getCPtr(theStartVertex), ModelData_Vertex.getCPtr(theEndVertex)), true) {
  }

  /// <summary>
  /// This overload takes an explicit range and returns nothing. The overload without a range
  /// returns the native bool instead.
  /// </summary>
  public void SetCurve(ModelData_Curve theCurve, double theFirstParameter, double theLastParameter) {
    EvdaRexCorePINVOKE.ModelData_Edge_SetCurve__SWIG_0(swigCPtr, ModelData_Curve.getCPtr(theCurve), theFirstParameter, theLastParameter);
  }

  public bool SetCurve(ModelData_Curve theCurve) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Edge_SetCurve__SWIG_1(swigCPtr, ModelData_Curve.getCPtr(theCurve));
    return ret;
  }

  /// <summary>
  /// Binds a 2D curve to this edge for one face, using the given parameter range.
  /// </summary>
  public void SetPCurve(ModelData_Curve2d thePCurve, ModelData_Face theFace, double theFirstParameter, double theLastParameter) {
    EvdaRexCorePINVOKE.ModelData_Edge_SetPCurve__SWIG_0(swigCPtr, ModelData_Curve2d.getCPtr(thePCurve), ModelData_Face.getCPtr(theFace), theFirstParameter, theLastParameter);
  }

  public bool SetPCurve(ModelData_Curve2d thePCurve, ModelData_Face theFace) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Edge_SetPCurve__SWIG_1(swigCPtr, ModelData_Curve2d.getCPtr(thePCurve), ModelData_Face.getCPtr(theFace));
    return ret;
  }

  /// <summary>
  /// Forward and reversed 2D curves are sent together with one face and one parameter range.
  /// </summary>
  public void SetPCurve(ModelData_Curve2d thePCurveForward, ModelData_Curve2d thePCurveReversed, ModelData_Face theFace, double theFirstParameter, double theLastParameter) {
    EvdaRexCorePINVOKE.ModelData_Edge_SetPCurve__SWIG_2(swigCPtr, ModelData_Curve2d.getCPtr(thePCurveForward), ModelData_Curve2d.getCPtr(thePCurveReversed), ModelData_Face.getCPtr(theFace), theFirstParameter, theLastParameter);
  }

  public bool SetPCurve(ModelData_Curve2d thePCurveForward, ModelData_Curve2d thePCurveReversed, ModelData_Face theFace) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Edge_SetPCurve__SWIG_3(swigCPtr, ModelData_Curve2d.getCPtr(thePCurveForward), ModelData_Curve2d.getCPtr(thePCurveReversed), ModelData_Face.getCPtr(theFace));
    return ret;
  }

  public ModelData_Vertex StartVertex() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Edge_StartVertex(swigCPtr);
    // A zero pointer becomes null. Otherwise the vertex wrapper owns what native code returned.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Vertex(cPtr, true);
  }

  public ModelData_Vertex EndVertex() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Edge_EndVertex(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Vertex(cPtr, true);
  }

  public ModelData_Curve Curve(ref double theFirstParameter, ref double theLastParameter) {
    // Both doubles are passed by reference, so native code can write the curve's parameter range
    // back into the caller's variables alongside the returned curve.
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Edge_Curve(swigCPtr, ref theFirstParameter, ref theLastParameter);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve(cPtr, true);
  }

  public ModelData_Curve2d PCurve(ModelData_Face theFace, ref double theFirstParameter, ref double theLastParameter) {
    // Works like Curve but for the 2D curve tied to theFace. Null means native code returned no
    // pcurve for that face.
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Edge_PCurve(swigCPtr, ModelData_Face.getCPtr(theFace), ref theFirstParameter, ref theLastParameter);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve2d(cPtr, true);
  }

  public void SetTolerance(double theTolerance) {
    EvdaRexCorePINVOKE.ModelData_Edge_SetTolerance(swigCPtr, theTolerance);
  }

  public double Tolerance() {
    double ret = EvdaRexCorePINVOKE.ModelData_Edge_Tolerance(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Reports the native degenerated flag unchanged.
  /// </summary>
  public bool IsDegenerated() {
    bool ret = EvdaRexCorePINVOKE.ModelData_Edge_IsDegenerated(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The answer depends on the face passed in. The same edge can give different results for
  /// different faces.
  /// </summary>
  public bool IsSeam(ModelData_Face theFace) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Edge_IsSeam(swigCPtr, ModelData_Face.getCPtr(theFace));
    return ret;
  }

  public static ModelData_Edge Cast(ModelData_Shape theShape) {
    // Returns null when the native cast yields a zero pointer. Otherwise the new edge wrapper owns
    // its pointer.
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Edge_Cast__SWIG_0(ModelData_Shape.getCPtr(theShape));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Edge(cPtr, true);
  }
}
}
