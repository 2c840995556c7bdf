/*
 * Wraps a native box described by two corners and per-axis ranges. Add, Enlarge, Multiply and
 * Transform change this box in place. Enlarged, Multiplied and Transformed return a new owning box
 * and leave this one unchanged. Corner and center queries return new owning point wrappers, and
 * each call that passes another wrapper checks for a pending native exception and rethrows it.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Box : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_Box(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Box obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Box() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The lock, and clearing ownership before the delete, mean the native box is freed at most once,
  /// even when both Dispose and the finalizer run.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Box(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Built with cMemoryOwn true, so this wrapper frees the native box.
  /// </summary>
  public ModelData_Box() : this(EvdaRexCorePINVOKE.new_ModelData_Box__SWIG_0(), true) {
  }

  /// <summary>
  /// Corners come in as ModelData_Pointd, while the corner getters return ModelData_Point.
  /// </summary>
  public ModelData_Box(ModelData_Pointd theCorner1, ModelData_Pointd theCorner2) : this(EvdaRexCorePINVOKE.new_ModelData_Box__SWIG_1(ModelData_Pointd.getCPtr(theCorner1), ModelData_Pointd.getCPtr(theCorner2)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point MinCorner() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Box_MinCorner__SWIG_0(swigCPtr);
    return new ModelData_Point(cPtr, true);
  }

  public ModelData_Point MaxCorner() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Box_MaxCorner__SWIG_0(swigCPtr);
    return new ModelData_Point(cPtr, true);
  }

  /// <summary>
  /// theIdx is passed through without a managed range check.
  /// </summary>
  public ModelData_Point Corner(uint theIdx) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Box_Corner(swigCPtr, theIdx);
    return new ModelData_Point(cPtr, true);
  }

  public ModelData_Point Center() {
    ModelData_Point ret = new ModelData_Point(EvdaRexCorePINVOKE.ModelData_Box_Center(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// Add grows this box in place; this overload takes a point, and the next one takes another box.
  /// </summary>
  public void Add(ModelData_Point thePoint) {
    EvdaRexCorePINVOKE.ModelData_Box_Add__SWIG_0(swigCPtr, ModelData_Point.getCPtr(thePoint));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Add(ModelData_Box theBox) {
    EvdaRexCorePINVOKE.ModelData_Box_Add__SWIG_1(swigCPtr, ModelData_Box.getCPtr(theBox));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Clear() {
    EvdaRexCorePINVOKE.ModelData_Box_Clear(swigCPtr);
  }

  /// <summary>
  /// SetXRange, SetYRange and SetZRange each replace one axis's min and max with the two values
  /// given.
  /// </summary>
  public void SetXRange(double theMin, double theMax) {
    EvdaRexCorePINVOKE.ModelData_Box_SetXRange(swigCPtr, theMin, theMax);
  }

  public void SetYRange(double theMin, double theMax) {
    EvdaRexCorePINVOKE.ModelData_Box_SetYRange(swigCPtr, theMin, theMax);
  }

  public void SetZRange(double theMin, double theMax) {
    EvdaRexCorePINVOKE.ModelData_Box_SetZRange(swigCPtr, theMin, theMax);
  }

  /// <summary>
  /// Takes an index along with the same min/max pair as the three named setters, and Range(theIdx)
  /// is the matching getter.
  /// </summary>
  public void SetRange(uint theIdx, double theMin, double theMax) {
    EvdaRexCorePINVOKE.ModelData_Box_SetRange(swigCPtr, theIdx, theMin, theMax);
  }

  public double Range(uint theIdx) {
    double ret = EvdaRexCorePINVOKE.ModelData_Box_Range(swigCPtr, theIdx);
    return ret;
  }

  public double XRange() {
    double ret = EvdaRexCorePINVOKE.ModelData_Box_XRange(swigCPtr);
    return ret;
  }

  public double YRange() {
    double ret = EvdaRexCorePINVOKE.ModelData_Box_YRange(swigCPtr);
    return ret;
  }

  public double ZRange() {
    double ret = EvdaRexCorePINVOKE.ModelData_Box_ZRange(swigCPtr);
    return ret;
  }

  /// <summary>
  /// This overload takes separate X, Y and Z amounts, while the single-value overload below takes
  /// one amount.
  /// </summary>
  public void Enlarge(double theX, double theY, double theZ) {
    EvdaRexCorePINVOKE.ModelData_Box_Enlarge__SWIG_0(swigCPtr, theX, theY, theZ);
  }

  public void Enlarge(double theSize) {
    EvdaRexCorePINVOKE.ModelData_Box_Enlarge__SWIG_1(swigCPtr, theSize);
  }

  public ModelData_Box Enlarged(double theX, double theY, double theZ) {
    ModelData_Box ret = new ModelData_Box(EvdaRexCorePINVOKE.ModelData_Box_Enlarged__SWIG_0(swigCPtr, theX, theY, theZ), true);
    return ret;
  }

  public ModelData_Box Enlarged(double theSize) {
    ModelData_Box ret = new ModelData_Box(EvdaRexCorePINVOKE.ModelData_Box_Enlarged__SWIG_1(swigCPtr, theSize), true);
    return ret;
  }

  /// <summary>
  /// If the native side records an exception, it is thrown here before the result is returned.
  /// </summary>
  public bool IsIn(ModelData_Point thePoint) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Box_IsIn(swigCPtr, ModelData_Point.getCPtr(thePoint));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool Intersects(ModelData_Box theOther) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Box_Intersects(swigCPtr, ModelData_Box.getCPtr(theOther));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool IsInfinite() {
    bool ret = EvdaRexCorePINVOKE.ModelData_Box_IsInfinite(swigCPtr);
    return ret;
  }

  public void Multiply(double theValue) {
    EvdaRexCorePINVOKE.ModelData_Box_Multiply(swigCPtr, theValue);
  }

  public ModelData_Box Multiplied(double theValue) {
    ModelData_Box ret = new ModelData_Box(EvdaRexCorePINVOKE.ModelData_Box_Multiplied(swigCPtr, theValue), true);
    return ret;
  }

  public void Transform(ModelData_Transformation theTransformation) {
    EvdaRexCorePINVOKE.ModelData_Box_Transform(swigCPtr, ModelData_Transformation.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The new wrapper exists before the pending check, so if that check throws, the wrapper is
  /// dropped and its finalizer later frees the native box.
  /// </summary>
  public ModelData_Box Transformed(ModelData_Transformation theTransformation) {
    ModelData_Box ret = new ModelData_Box(EvdaRexCorePINVOKE.ModelData_Box_Transformed(swigCPtr, ModelData_Transformation.getCPtr(theTransformation)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
}
