/*
 * Counterpart of ModelData_Curve for planar curves: a native 2D curve is reached through one
 * handle. It offers queries for type, domain, periodicity, continuity and curvature, evaluation
 * into caller-owned 2D points and vectors, and transformation either in place or into a new
 * wrapper. It has no mirror, rotate, translate or scale methods.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {
public class ModelData_Curve2d : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// Set from the constructor argument and cleared right before the native delete, so a subclass
  /// that deletes first cannot cause a second delete here.
  /// </summary>
  protected bool swigCMemOwn;

  public ModelData_Curve2d(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null curve is passed to native code as a zero handle.
  /// </summary>
  public static HandleRef getCPtr(ModelData_Curve2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Curve2d() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Repeated calls are harmless: after the first, the handle is zero and the whole block is
  /// skipped.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Curve2d(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// The copy is made by the native library, and this wrapper owns it and later deletes it.
  /// </summary>
  public ModelData_Curve2d(ModelData_Curve2d theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Curve2d__SWIG_0(ModelData_Curve2d.getCPtr(theOther)), true) {
  }

  public ModelData_CurveType Type() {
    ModelData_CurveType ret = (ModelData_CurveType)EvdaRexCorePINVOKE.ModelData_Curve2d_Type(swigCPtr);
    return ret;
  }

[System.Obsolete("Deprecated. Use 'object != null' instead of 'object.IsNull()'.")]
  public bool IsNull() {
    bool ret = EvdaRexCorePINVOKE.ModelData_Curve2d_IsNull(swigCPtr);
    return ret;
  }

[System.Obsolete("Deprecated. Use 'object = null' instead of 'object.Nullify()'.")]
  public void Nullify() {
    EvdaRexCorePINVOKE.ModelData_Curve2d_Nullify(swigCPtr);
  }

  public bool IsPeriodic() {
    bool ret = EvdaRexCorePINVOKE.ModelData_Curve2d_IsPeriodic(swigCPtr);
    return ret;
  }

  public double UMin() {
    double ret = EvdaRexCorePINVOKE.ModelData_Curve2d_UMin(swigCPtr);
    return ret;
  }

  public double UMax() {
    double ret = EvdaRexCorePINVOKE.ModelData_Curve2d_UMax(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Both domain bounds come back through the ref arguments in a single native call.
  /// </summary>
  public void Domain(ref double theUMin, ref double theUMax) {
    EvdaRexCorePINVOKE.ModelData_Curve2d_Domain(swigCPtr, ref theUMin, ref theUMax);
  }

  public ModelData_Point2d Value(double theParameter) {
    ModelData_Point2d ret = new ModelData_Point2d(EvdaRexCorePINVOKE.ModelData_Curve2d_Value(swigCPtr, theParameter), true);
    return ret;
  }

  public ModelData_Curve2d Reversed() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Curve2d_Reversed(swigCPtr);
    // null signals that native code returned no curve.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve2d(cPtr, true);
  }

  public void Transform(ModelData_Transformation2d theTransformation) {
    EvdaRexCorePINVOKE.ModelData_Curve2d_Transform(swigCPtr, ModelData_Transformation2d.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Unlike Transform, this leaves the curve as is and returns a new owning wrapper, or null; a
  /// pending native error is thrown first.
  /// </summary>
  public ModelData_Curve2d Transformed(ModelData_Transformation2d theTransformation) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Curve2d_Transformed(swigCPtr, ModelData_Transformation2d.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve2d(cPtr, true);
  }

  public ModelData_Continuity Continuity() {
    ModelData_Continuity ret = (ModelData_Continuity)EvdaRexCorePINVOKE.ModelData_Curve2d_Continuity(swigCPtr);
    return ret;
  }

  public void D0(double theParameter, ModelData_Point2d theValue) {
    EvdaRexCorePINVOKE.ModelData_Curve2d_D0(swigCPtr, theParameter, ModelData_Point2d.getCPtr(theValue));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The point and the derivative vector are filled in the caller's own objects rather than
  /// returned.
  /// </summary>
  public void D1(double theParameter, ModelData_Point2d theValue, ModelData_Vector2d theD1) {
    EvdaRexCorePINVOKE.ModelData_Curve2d_D1(swigCPtr, theParameter, ModelData_Point2d.getCPtr(theValue), ModelData_Vector2d.getCPtr(theD1));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void D2(double theParameter, ModelData_Point2d theValue, ModelData_Vector2d theD1, ModelData_Vector2d theD2) {
    EvdaRexCorePINVOKE.ModelData_Curve2d_D2(swigCPtr, theParameter, ModelData_Point2d.getCPtr(theValue), ModelData_Vector2d.getCPtr(theD1), ModelData_Vector2d.getCPtr(theD2));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public double Curvature(double theParameter) {
    double ret = EvdaRexCorePINVOKE.ModelData_Curve2d_Curvature(swigCPtr, theParameter);
    return ret;
  }

  public void Normal(double theParameter, ModelData_Direction2d theNormal) {
    EvdaRexCorePINVOKE.ModelData_Curve2d_Normal(swigCPtr, theParameter, ModelData_Direction2d.getCPtr(theNormal));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public bool IsEqual(ModelData_Curve2d theObj) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Curve2d_IsEqual(swigCPtr, ModelData_Curve2d.getCPtr(theObj));
    return ret;
  }

  /// <summary>
  /// An object that is not a ModelData_Curve2d, including a 3D ModelData_Curve, is never equal;
  /// only 2D curves reach the native comparison.
  /// </summary>
  public override bool Equals(object o) {
    if (o == this) return true;
    if (!(o is ModelData_Curve2d)) return false;
    return IsEqual((ModelData_Curve2d) o);
  }

  /// <summary>
  /// The native bool is returned only after any pending native error has been rethrown.
  /// </summary>
  public bool DN(double theParameter, uint theDerivativeOrder, ModelData_Point2d theValue, ModelData_Vector2dList theD) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Curve2d_DN(swigCPtr, theParameter, theDerivativeOrder, ModelData_Point2d.getCPtr(theValue), ModelData_Vector2dList.getCPtr(theD));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
}
