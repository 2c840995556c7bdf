/*
 * Wraps a native geometric transformation with a rotation part, a translation part and a scale
 * factor, and converts it to and from a ModelData_DoubleMatrix. Constructors build it with no
 * arguments, as a copy, as a pure translation, as a rotation about an axis with optional
 * translation and angular precision, or from two Axis3 placements. Setters and in-place combiners
 * act on the native object behind swigCPtr. Multiplied, Inverted, TranslationPart and Values
 * return new owning wrappers. Equals and GetHashCode defer to native comparison and hashing rather
 * than comparing wrapper references.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Transformation : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_Transformation(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Transformation obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Transformation() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Deletes the native object only when owned; clearing the flag first and zeroing the handle turn
  /// a second Dispose or the later finalizer into a no-op.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Transformation(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Creates and owns a fresh native transformation with no arguments.
  /// </summary>
  public ModelData_Transformation() : this(EvdaRexCorePINVOKE.new_ModelData_Transformation__SWIG_0(), true) {
  }

  /// <summary>
  /// theOther is passed by pointer, so a null argument reaches native code as null; any exception
  /// recorded there is rethrown after construction.
  /// </summary>
  public ModelData_Transformation(ModelData_Transformation theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Transformation__SWIG_1(ModelData_Transformation.getCPtr(theOther)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Transformation(ModelData_Vector theTranslation) : this(EvdaRexCorePINVOKE.new_ModelData_Transformation__SWIG_2(ModelData_Vector.getCPtr(theTranslation)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Same as the next overload, plus an explicit angular precision argument.
  /// </summary>
  public ModelData_Transformation(ModelData_Axis1Placement theAxis, double theAngle, ModelData_Vector theTranslation, double theAngularPrecision) : this(EvdaRexCorePINVOKE.new_ModelData_Transformation__SWIG_3(ModelData_Axis1Placement.getCPtr(theAxis), theAngle, ModelData_Vector.getCPtr(theTranslation), theAngularPrecision), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Transformation(ModelData_Axis1Placement theAxis, double theAngle, ModelData_Vector theTranslation) : this(EvdaRexCorePINVOKE.new_ModelData_Transformation__SWIG_4(ModelData_Axis1Placement.getCPtr(theAxis), theAngle, ModelData_Vector.getCPtr(theTranslation)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Transformation(ModelData_Axis1Placement theAxis, double theAngle) : this(EvdaRexCorePINVOKE.new_ModelData_Transformation__SWIG_5(ModelData_Axis1Placement.getCPtr(theAxis), theAngle), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Transformation(ModelData_Axis3Placement theSource, ModelData_Axis3Placement theTarget) : this(EvdaRexCorePINVOKE.new_ModelData_Transformation__SWIG_6(ModelData_Axis3Placement.getCPtr(theSource), ModelData_Axis3Placement.getCPtr(theTarget)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public bool IsIdentity() {
    bool ret = EvdaRexCorePINVOKE.ModelData_Transformation_IsIdentity(swigCPtr);
    return ret;
  }

  public void SetRotation(ModelData_Axis1Placement theAx1, double theAngle) {
    EvdaRexCorePINVOKE.ModelData_Transformation_SetRotation(swigCPtr, ModelData_Axis1Placement.getCPtr(theAx1), theAngle);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Both theXYZ and theAngle are handed to native code, which can write the angle back through the
  /// reference.
  /// </summary>
  public void Rotation(ModelData_XYZ theXYZ, ref double theAngle) {
    EvdaRexCorePINVOKE.ModelData_Transformation_Rotation(swigCPtr, ModelData_XYZ.getCPtr(theXYZ), ref theAngle);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetRotationPart(double theV00, double theV01, double theV02, double theV10, double theV11, double theV12, double theV20, double theV21, double theV22) {
    EvdaRexCorePINVOKE.ModelData_Transformation_SetRotationPart(swigCPtr, theV00, theV01, theV02, theV10, theV11, theV12, theV20, theV21, theV22);
  }

  /// <summary>
  /// Nine values are passed by reference and read back after the native call, in the same order
  /// that SetRotationPart takes them.
  /// </summary>
  public void RotationPart(ref double theV00, ref double theV01, ref double theV02, ref double theV10, ref double theV11, ref double theV12, ref double theV20, ref double theV21, ref double theV22) {
    EvdaRexCorePINVOKE.ModelData_Transformation_RotationPart(swigCPtr, ref theV00, ref theV01, ref theV02, ref theV10, ref theV11, ref theV12, ref theV20, ref theV21, ref theV22);
  }

  public void SetTranslation(ModelData_Vector theVec) {
    EvdaRexCorePINVOKE.ModelData_Transformation_SetTranslation__SWIG_0(swigCPtr, ModelData_Vector.getCPtr(theVec));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetTranslation(double theX, double theY, double theZ) {
    EvdaRexCorePINVOKE.ModelData_Transformation_SetTranslation__SWIG_1(swigCPtr, theX, theY, theZ);
  }

  /// <summary>
  /// SetTranslation and SetTranslationPart use separate native entry points. Both offer vector and
  /// x, y, z overloads, and only the vector forms check for a pending exception.
  /// </summary>
  public void SetTranslationPart(ModelData_Vector theVec) {
    EvdaRexCorePINVOKE.ModelData_Transformation_SetTranslationPart__SWIG_0(swigCPtr, ModelData_Vector.getCPtr(theVec));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetTranslationPart(double theX, double theY, double theZ) {
    EvdaRexCorePINVOKE.ModelData_Transformation_SetTranslationPart__SWIG_1(swigCPtr, theX, theY, theZ);
  }

  public void TranslationPart(ref double theX, ref double theY, ref double theZ) {
    EvdaRexCorePINVOKE.ModelData_Transformation_TranslationPart__SWIG_0(swigCPtr, ref theX, ref theY, ref theZ);
  }

  /// <summary>
  /// Returns a new owning ModelData_Vector, unlike the ref overload, which writes into the caller's
  /// variables.
  /// </summary>
  public ModelData_Vector TranslationPart() {
    ModelData_Vector ret = new ModelData_Vector(EvdaRexCorePINVOKE.ModelData_Transformation_TranslationPart__SWIG_1(swigCPtr), true);
    return ret;
  }

  public void SetScaleFactor(double theScale) {
    EvdaRexCorePINVOKE.ModelData_Transformation_SetScaleFactor(swigCPtr, theScale);
  }

  public double ScaleFactor() {
    double ret = EvdaRexCorePINVOKE.ModelData_Transformation_ScaleFactor(swigCPtr);
    return ret;
  }

  /// <summary>
  /// i and j go to native code without any range check on this side.
  /// </summary>
  public double Data(int i, int j) {
    double ret = EvdaRexCorePINVOKE.ModelData_Transformation_Data(swigCPtr, i, j);
    return ret;
  }

  /// <summary>
  /// Returns nothing, so any product lands in the native object behind this wrapper. Multiplied
  /// instead wraps a new native result that the caller must dispose.
  /// </summary>
  public void Multiply(ModelData_Transformation theOther) {
    EvdaRexCorePINVOKE.ModelData_Transformation_Multiply(swigCPtr, ModelData_Transformation.getCPtr(theOther));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Transformation Multiplied(ModelData_Transformation theOther) {
    ModelData_Transformation ret = new ModelData_Transformation(EvdaRexCorePINVOKE.ModelData_Transformation_Multiplied(swigCPtr, ModelData_Transformation.getCPtr(theOther)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Invert acts on this wrapper's native object, while Inverted returns a new owning wrapper
  /// around the native result.
  /// </summary>
  public void Invert() {
    EvdaRexCorePINVOKE.ModelData_Transformation_Invert(swigCPtr);
  }

  public ModelData_Transformation Inverted() {
    ModelData_Transformation ret = new ModelData_Transformation(EvdaRexCorePINVOKE.ModelData_Transformation_Inverted(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// The point's coordinates go in and come back through the same three references.
  /// </summary>
  public void Transform(ref double theX, ref double theY, ref double theZ) {
    EvdaRexCorePINVOKE.ModelData_Transformation_Transform(swigCPtr, ref theX, ref theY, ref theZ);
  }

  /// <summary>
  /// Rethrows any native exception recorded during the comparison, and Equals passes it on to its
  /// caller.
  /// </summary>
  public bool IsEqual(ModelData_Transformation theObj) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Transformation_IsEqual(swigCPtr, ModelData_Transformation.getCPtr(theObj));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// A new hasher wrapper is created on each call. Its uint result is cast to int, which in the
  /// default unchecked context wraps values above int.MaxValue; for example, 4294967295 becomes -1.
  /// </summary>
  public override int GetHashCode() {
    ModelData_TransformationHash hasher = new ModelData_TransformationHash();
    return (int)hasher.Apply(this);
  }

  /// <summary>
  /// The same reference short-circuits to true. Any other ModelData_Transformation is compared
  /// through the native IsEqual, and any other type or null gives false.
  /// </summary>
  public override bool Equals(object o) {
    if (object.ReferenceEquals(o, this))
      return true;

    return (o is ModelData_Transformation) && IsEqual((ModelData_Transformation)o);
  }

  public void SetValues(ModelData_DoubleMatrix theValues) {
    EvdaRexCorePINVOKE.ModelData_Transformation_SetValues(swigCPtr, ModelData_DoubleMatrix.getCPtr(theValues));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Wraps the returned matrix as a new owning ModelData_DoubleMatrix.
  /// </summary>
  public ModelData_DoubleMatrix Values() {
    ModelData_DoubleMatrix ret = new ModelData_DoubleMatrix(EvdaRexCorePINVOKE.ModelData_Transformation_Values(swigCPtr), true);
    return ret;
  }

}

}
