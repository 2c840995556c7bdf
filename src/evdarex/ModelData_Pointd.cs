/*
 * Owns or borrows a native double-precision 3D point and forwards every query and operation to
 * EvdaRexCorePINVOKE with the stored pointer. Void methods such as Transform, Rotate, Translate,
 * Scale and Mirror act through this point. Transformed, Rotated, Translated and Scaled instead
 * return a new owning wrapper. Calls whose arguments are other wrappers check SWIGPendingException
 * afterwards, so a native failure surfaces as a managed exception, and the virtual Dispose(bool)
 * is where ModelData_Point extends cleanup.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Pointd : IDisposable {
  /// <summary>
  /// Pointer to the native point; the HandleRef target keeps this wrapper alive during each native
  /// call.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Protected so ModelData_Point can clear it before its own deletion, which makes this class skip
  /// deleting the same object.
  /// </summary>
  protected bool swigCMemOwn;

  /// <summary>
  /// With cMemoryOwn false the wrapper never deletes the native object, only drops its pointer on
  /// disposal.
  /// </summary>
  public ModelData_Pointd(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Returns a zero handle for null, so a missing argument reaches native code as a null pointer.
  /// </summary>
  public static HandleRef getCPtr(ModelData_Pointd obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Pointd() {
    // Dispose(false) dispatches to the most derived override, so subclass cleanup also runs from
    // the finalizer.
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    // The lock guards against Dispose and the finalizer running together; the zero-handle test
    // makes a second call do nothing.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Pointd(swigCPtr);
        }
        // Cleared whether or not the object was owned, so later calls pass a zero pointer.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_Pointd() : this(EvdaRexCorePINVOKE.new_ModelData_Pointd__SWIG_0(), true) {
  }

  public ModelData_Pointd(double theV) : this(EvdaRexCorePINVOKE.new_ModelData_Pointd__SWIG_1(theV), true) {
  }

  public ModelData_Pointd(double theX, double theY, double theZ) : this(EvdaRexCorePINVOKE.new_ModelData_Pointd__SWIG_2(theX, theY, theZ), true) {
  }

  /// <summary>
  /// The numeric constructors take no wrapper arguments and skip this check. Those taking another
  /// object rethrow a native error after the pointer has already been wrapped.
  /// </summary>
  public ModelData_Pointd(ModelData_XYZd theXYZ) : this(EvdaRexCorePINVOKE.new_ModelData_Pointd__SWIG_3(ModelData_XYZd.getCPtr(theXYZ)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Pointd(ModelData_Pointd theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Pointd__SWIG_4(ModelData_Pointd.getCPtr(theOther)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The index is forwarded without a managed range check, and no exception check follows.
  /// </summary>
  public double Access(uint i) {
    double ret = EvdaRexCorePINVOKE.ModelData_Pointd_Access__SWIG_0(swigCPtr, i);
    return ret;
  }

  public double X() {
    double ret = EvdaRexCorePINVOKE.ModelData_Pointd_X__SWIG_0(swigCPtr);
    return ret;
  }

  public double Y() {
    double ret = EvdaRexCorePINVOKE.ModelData_Pointd_Y__SWIG_0(swigCPtr);
    return ret;
  }

  public double Z() {
    double ret = EvdaRexCorePINVOKE.ModelData_Pointd_Z__SWIG_0(swigCPtr);
    return ret;
  }

  public void SetCoord(double theX, double theY, double theZ) {
    EvdaRexCorePINVOKE.ModelData_Pointd_SetCoord(swigCPtr, theX, theY, theZ);
  }

  public bool IsEqual(ModelData_Pointd theOther, double theTolerance) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Pointd_IsEqual(swigCPtr, ModelData_Pointd.getCPtr(theOther), theTolerance);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Distance and SquareDistance both send a zero pointer for a null argument and rethrow any
  /// exception the native call recorded.
  /// </summary>
  public double Distance(ModelData_Pointd theOther) {
    double ret = EvdaRexCorePINVOKE.ModelData_Pointd_Distance(swigCPtr, ModelData_Pointd.getCPtr(theOther));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public double SquareDistance(ModelData_Pointd theOther) {
    double ret = EvdaRexCorePINVOKE.ModelData_Pointd_SquareDistance(swigCPtr, ModelData_Pointd.getCPtr(theOther));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void Transform(ModelData_Transformation theTransformation) {
    EvdaRexCorePINVOKE.ModelData_Pointd_Transform(swigCPtr, ModelData_Transformation.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Pointd Transformed(ModelData_Transformation theTransformation) {
    // The new pointer is wrapped with ownership, so the caller must dispose the result or leave
    // deletion to the finalizer.
    ModelData_Pointd ret = new ModelData_Pointd(EvdaRexCorePINVOKE.ModelData_Pointd_Transformed(swigCPtr, ModelData_Transformation.getCPtr(theTransformation)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Three overloads select different native functions by argument type: a point, a one-axis
  /// placement or a two-axis placement.
  /// </summary>
  public void Mirror(ModelData_Pointd theAxis) {
    EvdaRexCorePINVOKE.ModelData_Pointd_Mirror__SWIG_0(swigCPtr, ModelData_Pointd.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Mirror(ModelData_Axis1Placement theAxis) {
    EvdaRexCorePINVOKE.ModelData_Pointd_Mirror__SWIG_1(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Mirror(ModelData_Axis2Placement theAxis) {
    EvdaRexCorePINVOKE.ModelData_Pointd_Mirror__SWIG_2(swigCPtr, ModelData_Axis2Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Rotate(ModelData_Axis1Placement theAxis, double theAngle) {
    EvdaRexCorePINVOKE.ModelData_Pointd_Rotate(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Pointd Rotated(ModelData_Axis1Placement theAxis, double theAngle) {
    ModelData_Pointd ret = new ModelData_Pointd(EvdaRexCorePINVOKE.ModelData_Pointd_Rotated(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void Translate(ModelData_Vectord theVector) {
    EvdaRexCorePINVOKE.ModelData_Pointd_Translate(swigCPtr, ModelData_Vectord.getCPtr(theVector));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Pointd Translated(ModelData_Vectord theVector) {
    ModelData_Pointd ret = new ModelData_Pointd(EvdaRexCorePINVOKE.ModelData_Pointd_Translated(swigCPtr, ModelData_Vectord.getCPtr(theVector)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// A null thePoint maps to a zero pointer, and a native error is rethrown afterwards.
  /// </summary>
  public void Scale(ModelData_Pointd thePoint, double theScale) {
    EvdaRexCorePINVOKE.ModelData_Pointd_Scale(swigCPtr, ModelData_Pointd.getCPtr(thePoint), theScale);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Pointd Scaled(ModelData_Pointd thePoint, double theScale) {
    ModelData_Pointd ret = new ModelData_Pointd(EvdaRexCorePINVOKE.ModelData_Pointd_Scaled(swigCPtr, ModelData_Pointd.getCPtr(thePoint), theScale), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The setters make no exception check, since besides the pointer they pass only a double.
  /// </summary>
  public void SetX(double theX) {
    EvdaRexCorePINVOKE.ModelData_Pointd_SetX(swigCPtr, theX);
  }

  public void SetY(double theY) {
    EvdaRexCorePINVOKE.ModelData_Pointd_SetY(swigCPtr, theY);
  }

  public void SetZ(double theZ) {
    EvdaRexCorePINVOKE.ModelData_Pointd_SetZ(swigCPtr, theZ);
  }

}

}
