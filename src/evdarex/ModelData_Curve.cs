/*
 * Wraps a native 3D curve and forwards each query and geometric operation to the native library
 * through a handle. Reversed, Transformed, Mirrored, Rotated, Translated and Scaled return a new
 * owning wrapper, or null when the native side yields no object. Their counterparts Transform,
 * Mirror, Rotate, Translate and Scale change this curve in place. D0, D1, D2, Normal and DN write
 * into point and vector objects the caller supplies, and many calls rethrow a pending native error
 * as a .NET exception.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {
public class ModelData_Curve : IDisposable {
  /// <summary>
  /// Native pointer; it is replaced by a zero handle on disposal, so a repeated Dispose does
  /// nothing.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Whether disposal must delete the native curve; it is protected so subclasses such as
  /// ModelData_BezierCurve can clear it after deleting through their own handle.
  /// </summary>
  protected bool swigCMemOwn;

  public ModelData_Curve(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Lets other wrappers pass a possibly null curve to native calls, with null mapped to a zero
  /// handle.
  /// </summary>
  public static HandleRef getCPtr(ModelData_Curve obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs only for wrappers never disposed explicitly, since Dispose suppresses finalization.
  /// </summary>
  ~ModelData_Curve() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    // The lock serializes disposal from Dispose and the finalizer; the body does the same work
    // whatever value disposing has.
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Curve(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// The copy is built natively from the other curve's handle, and the new wrapper owns the result.
  /// </summary>
  public ModelData_Curve(ModelData_Curve theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Curve__SWIG_0(ModelData_Curve.getCPtr(theOther)), true) {
  }

  public ModelData_CurveType Type() {
    // The native integer is cast straight to the enum.
    ModelData_CurveType ret = (ModelData_CurveType)EvdaRexCorePINVOKE.ModelData_Curve_Type(swigCPtr);
    return ret;
  }

[System.Obsolete("Deprecated. Use 'object != null' instead of 'object.IsNull()'.")]
  public bool IsNull() {
    bool ret = EvdaRexCorePINVOKE.ModelData_Curve_IsNull(swigCPtr);
    return ret;
  }

[System.Obsolete("Deprecated. Use 'object = null' instead of 'object.Nullify()'.")]
  public void Nullify() {
    EvdaRexCorePINVOKE.ModelData_Curve_Nullify(swigCPtr);
  }

  public bool IsPeriodic() {
    bool ret = EvdaRexCorePINVOKE.ModelData_Curve_IsPeriodic(swigCPtr);
    return ret;
  }

  public double UMin() {
    double ret = EvdaRexCorePINVOKE.ModelData_Curve_UMin(swigCPtr);
    return ret;
  }

  public double UMax() {
    double ret = EvdaRexCorePINVOKE.ModelData_Curve_UMax(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Returns both parameter bounds through ref arguments in a single native call.
  /// </summary>
  public void Domain(ref double theUMin, ref double theUMax) {
    EvdaRexCorePINVOKE.ModelData_Curve_Domain(swigCPtr, ref theUMin, ref theUMax);
  }

  public ModelData_Point Value(double theParameter) {
    // Each call allocates a new owning point; D0 writes into an existing point instead.
    ModelData_Point ret = new ModelData_Point(EvdaRexCorePINVOKE.ModelData_Curve_Value(swigCPtr, theParameter), true);
    return ret;
  }

  public ModelData_Curve Reversed() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Curve_Reversed(swigCPtr);
    // A zero pointer from native code becomes null rather than a wrapper around nothing.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve(cPtr, true);
  }

  public void Transform(ModelData_Transformation theTransformation) {
    EvdaRexCorePINVOKE.ModelData_Curve_Transform(swigCPtr, ModelData_Transformation.getCPtr(theTransformation));
    // The pending check turns an error stored by the native call into a .NET exception before the
    // caller continues.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Curve Transformed(ModelData_Transformation theTransformation) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Curve_Transformed(swigCPtr, ModelData_Transformation.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    // The pending error is rethrown before the pointer is wrapped, so on failure no wrapper is
    // created for the result.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve(cPtr, true);
  }

  public ModelData_Continuity Continuity() {
    ModelData_Continuity ret = (ModelData_Continuity)EvdaRexCorePINVOKE.ModelData_Curve_Continuity(swigCPtr);
    return ret;
  }

  /// <summary>
  /// D0 passes the caller's point to be filled at theParameter; D1 and D2 also take first and
  /// second derivative vectors, letting the same objects be reused across evaluations.
  /// </summary>
  public void D0(double theParameter, ModelData_Point theValue) {
    EvdaRexCorePINVOKE.ModelData_Curve_D0(swigCPtr, theParameter, ModelData_Point.getCPtr(theValue));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void D1(double theParameter, ModelData_Point theValue, ModelData_Vector theD1) {
    EvdaRexCorePINVOKE.ModelData_Curve_D1(swigCPtr, theParameter, ModelData_Point.getCPtr(theValue), ModelData_Vector.getCPtr(theD1));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void D2(double theParameter, ModelData_Point theValue, ModelData_Vector theD1, ModelData_Vector theD2) {
    EvdaRexCorePINVOKE.ModelData_Curve_D2(swigCPtr, theParameter, ModelData_Point.getCPtr(theValue), ModelData_Vector.getCPtr(theD1), ModelData_Vector.getCPtr(theD2));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public double Curvature(double theParameter) {
    double ret = EvdaRexCorePINVOKE.ModelData_Curve_Curvature(swigCPtr, theParameter);
    return ret;
  }

  /// <summary>
  /// The normal at theParameter is written into the caller's theNormal.
  /// </summary>
  public void Normal(double theParameter, ModelData_Direction theNormal) {
    EvdaRexCorePINVOKE.ModelData_Curve_Normal(swigCPtr, theParameter, ModelData_Direction.getCPtr(theNormal));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The three Mirror overloads reflect in place about a point, a single-axis placement or a
  /// two-axis placement; the matching Mirrored overloads return a reflected copy instead.
  /// </summary>
  public void Mirror(ModelData_Point thePoint) {
    EvdaRexCorePINVOKE.ModelData_Curve_Mirror__SWIG_0(swigCPtr, ModelData_Point.getCPtr(thePoint));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Mirror(ModelData_Axis1Placement theAxis) {
    EvdaRexCorePINVOKE.ModelData_Curve_Mirror__SWIG_1(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Mirror(ModelData_Axis2Placement theAxis) {
    EvdaRexCorePINVOKE.ModelData_Curve_Mirror__SWIG_2(swigCPtr, ModelData_Axis2Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Curve Mirrored(ModelData_Point theRef) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Curve_Mirrored__SWIG_0(swigCPtr, ModelData_Point.getCPtr(theRef));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve(cPtr, true);
  }

  public ModelData_Curve Mirrored(ModelData_Axis1Placement theAxis) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Curve_Mirrored__SWIG_1(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve(cPtr, true);
  }

  public ModelData_Curve Mirrored(ModelData_Axis2Placement theAxis) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Curve_Mirrored__SWIG_2(swigCPtr, ModelData_Axis2Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve(cPtr, true);
  }

  /// <summary>
  /// Rotate turns this curve about theAxis in place, whereas Rotated below leaves it unchanged and
  /// returns a new curve or null.
  /// </summary>
  public void Rotate(ModelData_Axis1Placement theAxis, double theAngle) {
    EvdaRexCorePINVOKE.ModelData_Curve_Rotate(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Curve Rotated(ModelData_Axis1Placement theAxis, double theAngle) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Curve_Rotated(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve(cPtr, true);
  }

  public void Translate(ModelData_Vector theVector) {
    EvdaRexCorePINVOKE.ModelData_Curve_Translate(swigCPtr, ModelData_Vector.getCPtr(theVector));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Curve Translated(ModelData_Vector theVector) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Curve_Translated(swigCPtr, ModelData_Vector.getCPtr(theVector));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve(cPtr, true);
  }

  /// <summary>
  /// Scale and Scaled take thePoint as the fixed centre and theScale as the factor; only Scaled
  /// leaves this curve untouched.
  /// </summary>
  public void Scale(ModelData_Point thePoint, double theScale) {
    EvdaRexCorePINVOKE.ModelData_Curve_Scale(swigCPtr, ModelData_Point.getCPtr(thePoint), theScale);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Curve Scaled(ModelData_Point thePoint, double theScale) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Curve_Scaled(swigCPtr, ModelData_Point.getCPtr(thePoint), theScale);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve(cPtr, true);
  }

  public bool IsEqual(ModelData_Curve theObj) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Curve_IsEqual(swigCPtr, ModelData_Curve.getCPtr(theObj));
    return ret;
  }

  /// <summary>
  /// Reference equality short-circuits, null or any non-curve object is unequal, and other curves
  /// defer to the native IsEqual.
  /// </summary>
  public override bool Equals(object o) {
    if (o == this) return true;
    if (!(o is ModelData_Curve)) return false;
    return IsEqual((ModelData_Curve) o);
  }

  /// <summary>
  /// DN passes theDerivativeOrder and the output point and vector list to native code, then
  /// rethrows any pending error before returning the native bool result.
  /// </summary>
  public bool DN(double theParameter, uint theDerivativeOrder, ModelData_Point theValue, ModelData_VectorList theD) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Curve_DN(swigCPtr, theParameter, theDerivativeOrder, ModelData_Point.getCPtr(theValue), ModelData_VectorList.getCPtr(theD));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
}
