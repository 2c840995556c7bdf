/*
 * Wraps a native surface and serves as the root of the surface wrappers, managing the handle's
 * lifetime. swigCMemOwn decides whether Dispose deletes the native object, and both the finalizer
 * and Dispose() route to Dispose(bool). Queries, derivatives and transforms pass their parameters
 * straight to EvdaRexCorePINVOKE. Methods ending in -ed return a new owning wrapper or null, while
 * their plain counterparts act on this native object and return nothing. Most calls taking wrapper
 * arguments rethrow a pending native error afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {
public class ModelData_Surface : IDisposable {
  /// <summary>
  /// This is the handle to this level's native pointer. Dispose resets it to a zero handle, after
  /// which the check there skips all further work.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// The flag is protected so derived wrappers can clear it before calling base.Dispose. When true,
  /// this wrapper deletes the native object on disposal; when false, nothing here deletes it.
  /// </summary>
  protected bool swigCMemOwn;

  public ModelData_Surface(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Surface obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The finalizer passes false, but Dispose(bool) never reads that argument. An undisposed owning
  /// wrapper therefore deletes its native object from the finalizer the same way an explicit
  /// Dispose would.
  /// </summary>
  ~ModelData_Surface() {
    Dispose(false);
  }

  /// <summary>
  /// Suppressing finalization keeps the finalizer from running Dispose(false) later. Even if it did
  /// run, the zeroed handle would make that call do nothing.
  /// </summary>
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }


  /// <summary>
  /// The lock keeps an explicit Dispose and another thread's call from interleaving. Clearing
  /// swigCMemOwn before the delete means no later path through any Dispose level deletes the native
  /// object again.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Surface(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// The copy constructor builds a new native surface from theOther and owns it. A null theOther is
  /// sent as a zero handle, and no pending-error check follows here.
  /// </summary>
  public ModelData_Surface(ModelData_Surface theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Surface__SWIG_0(ModelData_Surface.getCPtr(theOther)), true) {
  }

  /// <summary>
  /// The cast to ModelData_SurfaceType does not check the native value against the enum's members.
  /// An unknown value arrives as an unnamed enum value, not an error. Continuity is cast the same
  /// way.
  /// </summary>
  public ModelData_SurfaceType Type() {
    ModelData_SurfaceType ret = (ModelData_SurfaceType)EvdaRexCorePINVOKE.ModelData_Surface_Type(swigCPtr);
    return ret;
  }

  public bool IsUPeriodic() {
    bool ret = EvdaRexCorePINVOKE.ModelData_Surface_IsUPeriodic(swigCPtr);
    return ret;
  }

  public bool IsVPeriodic() {
    bool ret = EvdaRexCorePINVOKE.ModelData_Surface_IsVPeriodic(swigCPtr);
    return ret;
  }

  public double UMin() {
    double ret = EvdaRexCorePINVOKE.ModelData_Surface_UMin(swigCPtr);
    return ret;
  }

  public double UMax() {
    double ret = EvdaRexCorePINVOKE.ModelData_Surface_UMax(swigCPtr);
    return ret;
  }

  public double VMin() {
    double ret = EvdaRexCorePINVOKE.ModelData_Surface_VMin(swigCPtr);
    return ret;
  }

  public double VMax() {
    double ret = EvdaRexCorePINVOKE.ModelData_Surface_VMax(swigCPtr);
    return ret;
  }

  /// <summary>
  /// All four values come back through ref in one native call, so callers must give the variables a
  /// value before passing them.
  /// </summary>
  public void Domain(ref double theUMin, ref double theUMax, ref double theVMin, ref double theVMax) {
    EvdaRexCorePINVOKE.ModelData_Surface_Domain(swigCPtr, ref theUMin, ref theUMax, ref theVMin, ref theVMax);
  }

  /// <summary>
  /// Each call returns a new owning point wrapper. D0 instead takes a point the caller supplies.
  /// </summary>
  public ModelData_Point Value(double theParameterU, double theParameterV) {
    ModelData_Point ret = new ModelData_Point(EvdaRexCorePINVOKE.ModelData_Surface_Value(swigCPtr, theParameterU, theParameterV), true);
    return ret;
  }

  public void Transform(ModelData_Transformation theTransformation) {
    EvdaRexCorePINVOKE.ModelData_Surface_Transform(swigCPtr, ModelData_Transformation.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The result is always wrapped as ModelData_Surface, whatever derived wrapper this is, so use
  /// ModelData_BezierSurface.Cast to reach derived members. A pending native error is thrown before
  /// tmpCPtr is wrapped, so no wrapper is created in that case.
  /// </summary>
  public ModelData_Surface Transformed(ModelData_Transformation theTransformation) {
    IntPtr tmpCPtr = EvdaRexCorePINVOKE.ModelData_Surface_Transformed(swigCPtr, ModelData_Transformation.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (tmpCPtr == IntPtr.Zero) ? null : new ModelData_Surface(tmpCPtr, true);
  }

  public ModelData_Continuity Continuity() {
    ModelData_Continuity ret = (ModelData_Continuity)EvdaRexCorePINVOKE.ModelData_Surface_Continuity(swigCPtr);
    return ret;
  }

  /// <summary>
  /// This returns nothing, so its result can reach the caller only through theValue, an object the
  /// caller creates and keeps ownership of.
  /// </summary>
  public void D0(double theParameterU, double theParameterV, ModelData_Point theValue) {
    EvdaRexCorePINVOKE.ModelData_Surface_D0(swigCPtr, theParameterU, theParameterV, ModelData_Point.getCPtr(theValue));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Like D0, results come back only through the supplied objects. A null argument is sent as a
  /// zero handle.
  /// </summary>
  public void D1(double theParameterU, double theParameterV, ModelData_Point theValue, ModelData_Vector theD1U, ModelData_Vector theD1V) {
    EvdaRexCorePINVOKE.ModelData_Surface_D1(swigCPtr, theParameterU, theParameterV, ModelData_Point.getCPtr(theValue), ModelData_Vector.getCPtr(theD1U), ModelData_Vector.getCPtr(theD1V));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Six wrapper handles are passed by position. Swapping, say, theD2U and theD2UV at a call site
  /// still compiles but sends each object to the other's native slot.
  /// </summary>
  public void D2(double theParameterU, double theParameterV, ModelData_Point theValue, ModelData_Vector theD1U, ModelData_Vector theD1V, ModelData_Vector theD2U, ModelData_Vector theD2V, ModelData_Vector theD2UV) {
    EvdaRexCorePINVOKE.ModelData_Surface_D2(swigCPtr, theParameterU, theParameterV, ModelData_Point.getCPtr(theValue), ModelData_Vector.getCPtr(theD1U), ModelData_Vector.getCPtr(theD1V), ModelData_Vector.getCPtr(theD2U), ModelData_Vector.getCPtr(theD2V), ModelData_Vector.getCPtr(theD2UV));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// This returns the native call's bool unchanged. The other DN overload takes a
  /// ModelData_VectorList instead of a single vector and uses a separate native entry point.
  /// </summary>
  public bool DN(double theParameterU, double theParameterV, uint theDerivativeOrder, ModelData_Point theValue, ModelData_Vector theD) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Surface_DN__SWIG_0(swigCPtr, theParameterU, theParameterV, theDerivativeOrder, ModelData_Point.getCPtr(theValue), ModelData_Vector.getCPtr(theD));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// This overload passes only two vectors. The next one passes two directions plus the two
  /// curvature values by ref, so those doubles need a starting value.
  /// </summary>
  public void Curvature(double theParameterU, double theParameterV, ModelData_Vector thePrincipalMaxDirection, ModelData_Vector thePrincipalMinDirection) {
    EvdaRexCorePINVOKE.ModelData_Surface_Curvature__SWIG_0(swigCPtr, theParameterU, theParameterV, ModelData_Vector.getCPtr(thePrincipalMaxDirection), ModelData_Vector.getCPtr(thePrincipalMinDirection));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Curvature(double theParameterU, double theParameterV, ModelData_Direction thePrincipalMaxDirection, ModelData_Direction thePrincipalMinDirection, ref double theMaxCurvature, ref double theMinCurvature) {
    EvdaRexCorePINVOKE.ModelData_Surface_Curvature__SWIG_1(swigCPtr, theParameterU, theParameterV, ModelData_Direction.getCPtr(thePrincipalMaxDirection), ModelData_Direction.getCPtr(thePrincipalMinDirection), ref theMaxCurvature, ref theMinCurvature);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Normal(double theParameterU, double theParameterV, ModelData_Direction theNormal) {
    EvdaRexCorePINVOKE.ModelData_Surface_Normal(swigCPtr, theParameterU, theParameterV, ModelData_Direction.getCPtr(theNormal));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The overload is chosen by argument type (point, ModelData_Axis1Placement or
  /// ModelData_Axis2Placement), and each uses its own native entry point. Mirrored follows the same
  /// split.
  /// </summary>
  public void Mirror(ModelData_Point thePoint) {
    EvdaRexCorePINVOKE.ModelData_Surface_Mirror__SWIG_0(swigCPtr, ModelData_Point.getCPtr(thePoint));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Mirror(ModelData_Axis1Placement theAxis) {
    EvdaRexCorePINVOKE.ModelData_Surface_Mirror__SWIG_1(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Mirror(ModelData_Axis2Placement theAxis) {
    EvdaRexCorePINVOKE.ModelData_Surface_Mirror__SWIG_2(swigCPtr, ModelData_Axis2Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Surface Mirrored(ModelData_Point theRef) {
    IntPtr tmpCPtr = EvdaRexCorePINVOKE.ModelData_Surface_Mirrored__SWIG_0(swigCPtr, ModelData_Point.getCPtr(theRef));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (tmpCPtr == IntPtr.Zero) ? null : new ModelData_Surface(tmpCPtr, true);
  }

  public ModelData_Surface Mirrored(ModelData_Axis1Placement theAxis) {
    IntPtr tmpCPtr = EvdaRexCorePINVOKE.ModelData_Surface_Mirrored__SWIG_1(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (tmpCPtr == IntPtr.Zero) ? null : new ModelData_Surface(tmpCPtr, true);
  }

  public ModelData_Surface Mirrored(ModelData_Axis2Placement theAxis) {
    IntPtr tmpCPtr = EvdaRexCorePINVOKE.ModelData_Surface_Mirrored__SWIG_2(swigCPtr, ModelData_Axis2Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (tmpCPtr == IntPtr.Zero) ? null : new ModelData_Surface(tmpCPtr, true);
  }

  /// <summary>
  /// theAngle is passed through unchanged here, as it is in Rotated, so no unit conversion happens
  /// on the managed side.
  /// </summary>
  public void Rotate(ModelData_Axis1Placement theAxis, double theAngle) {
    EvdaRexCorePINVOKE.ModelData_Surface_Rotate(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Surface Rotated(ModelData_Axis1Placement theAxis, double theAngle) {
    IntPtr tmpCPtr = EvdaRexCorePINVOKE.ModelData_Surface_Rotated(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (tmpCPtr == IntPtr.Zero) ? null : new ModelData_Surface(tmpCPtr, true);
  }

  public void Translate(ModelData_Vector theVector) {
    EvdaRexCorePINVOKE.ModelData_Surface_Translate(swigCPtr, ModelData_Vector.getCPtr(theVector));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Surface Translated(ModelData_Vector theVector) {
    IntPtr tmpCPtr = EvdaRexCorePINVOKE.ModelData_Surface_Translated(swigCPtr, ModelData_Vector.getCPtr(theVector));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (tmpCPtr == IntPtr.Zero) ? null : new ModelData_Surface(tmpCPtr, true);
  }

  /// <summary>
  /// theScale is passed as given, with no check here for zero or negative values.
  /// </summary>
  public void Scale(ModelData_Point thePoint, double theScale) {
    EvdaRexCorePINVOKE.ModelData_Surface_Scale(swigCPtr, ModelData_Point.getCPtr(thePoint), theScale);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Surface Scaled(ModelData_Point thePoint, double theScale) {
    IntPtr tmpCPtr = EvdaRexCorePINVOKE.ModelData_Surface_Scaled(swigCPtr, ModelData_Point.getCPtr(thePoint), theScale);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (tmpCPtr == IntPtr.Zero) ? null : new ModelData_Surface(tmpCPtr, true);
  }

  /// <summary>
  /// Unlike most calls that take a wrapper argument, no pending-error check follows. A null theObj
  /// is sent as a zero handle.
  /// </summary>
  public bool IsEqual(ModelData_Surface theObj) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Surface_IsEqual(swigCPtr, ModelData_Surface.getCPtr(theObj));
    return ret;
  }

  /// <summary>
  /// Reference identity returns true without a native call, as does nothing for null or a
  /// non-surface o, which returns false. Any other surface, including a derived wrapper, is
  /// compared by the native IsEqual.
  /// </summary>
  public override bool Equals(object o) {
      if (o == this)
        return true;
      return o is ModelData_Surface && this.IsEqual((ModelData_Surface)o);
  }

  public bool DN(double theParameterU, double theParameterV, uint theDerivativeOrder, ModelData_Point theValue, ModelData_VectorList theD) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Surface_DN__SWIG_1(swigCPtr, theParameterU, theParameterV, theDerivativeOrder, ModelData_Point.getCPtr(theValue), ModelData_VectorList.getCPtr(theD));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  [Obsolete("Deprecated. Use 'object != null' instead of 'object.IsNull()'.")]
  public bool IsNull() {
    // This queries the native object through swigCPtr, so after Dispose it is called with a zero
    // handle.
    bool ret = EvdaRexCorePINVOKE.ModelData_Surface_IsNull(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Nullify leaves swigCPtr and swigCMemOwn untouched. The wrapper therefore still holds its
  /// handle, and Dispose still deletes it if owned.
  /// </summary>
  [Obsolete("Deprecated. Use 'object = null' instead of 'object.Nullify()'.")]
  public void Nullify() {
    EvdaRexCorePINVOKE.ModelData_Surface_Nullify(swigCPtr);
  }

}

}
