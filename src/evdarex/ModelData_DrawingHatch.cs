/*
 * Wraps a native hatch drawing element so managed code can build and query it through calls into
 * EvdaRexCorePINVOKE. The wrapper holds only a native handle, and the native side stores and
 * answers for the contours with their inner or outer type, the style, pattern, scale, angle and
 * definition lines. Enums cross the boundary as ints, and the calls that take object arguments
 * check for a pending native error and throw it. Dispose deletes the native hatch only when this
 * wrapper owns it.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_DrawingHatch : ModelData_DrawingElement {
  /// <summary>
  /// Native pointer to this hatch, wrapped in HandleRef so the wrapper stays reachable while a
  /// native call uses it; Dispose replaces it with a zero handle.
  /// </summary>
  private HandleRef swigCPtr;

  /// <summary>
  /// The base class gets the pointer converted to its own native type, which need not be the same
  /// address, while this class keeps the original; cMemoryOwn decides whether Dispose deletes the
  /// native hatch.
  /// </summary>
  public ModelData_DrawingHatch(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingHatch_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_DrawingHatch obj) {
    // A null wrapper maps to a zero handle, so passing null reaches native code as a null pointer.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    // Under the lock the ownership flag is cleared before the native delete and the handle is
    // zeroed, so a repeated call skips the delete.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_DrawingHatch(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_DrawingHatch() : this(EvdaRexCorePINVOKE.new_ModelData_DrawingHatch(), true) {
  }

  public enum ContourType {
    Inner,
    Outer
  }

  /// <summary>
  /// Values cross to native code as ints in declaration order, Solid 0, ANSI_31 1, ISO_02 9, ISO_15
  /// 22, except Custom, which is fixed at 1000.
  /// </summary>
  public enum PatternType {
    Solid,
    ANSI_31,
    ANSI_32,
    ANSI_33,
    ANSI_34,
    ANSI_35,
    ANSI_36,
    ANSI_37,
    ANSI_38,
    ISO_02,
    ISO_03,
    ISO_04,
    ISO_05,
    ISO_06,
    ISO_07,
    ISO_08,
    ISO_09,
    ISO_10,
    ISO_11,
    ISO_12,
    ISO_13,
    ISO_14,
    ISO_15,
    Custom = 1000
  }

  public enum StyleType {
    Standard,
    Mirrored,
    Double
  }

  /// <summary>
  /// The contour type goes over as an int (Inner 0, Outer 1); a native error recorded during the
  /// call is thrown here instead of returning the result.
  /// </summary>
  public bool AddContour(ModelData_DrawingPiecewiseContour theContour, ModelData_DrawingHatch.ContourType theType) {
    bool ret = EvdaRexCorePINVOKE.ModelData_DrawingHatch_AddContour__SWIG_0(swigCPtr, ModelData_DrawingPiecewiseContour.getCPtr(theContour), (int)theType);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool AddContour(ModelData_DrawingPiecewiseContour theContour) {
    bool ret = EvdaRexCorePINVOKE.ModelData_DrawingHatch_AddContour__SWIG_1(swigCPtr, ModelData_DrawingPiecewiseContour.getCPtr(theContour));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public uint NumberOfContours() {
    uint ret = EvdaRexCorePINVOKE.ModelData_DrawingHatch_NumberOfContours(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The result is wrapped without ownership, so disposing it does not delete the native contour it
  /// points to; the index is not checked on the managed side.
  /// </summary>
  public ModelData_DrawingPiecewiseContour Contour(uint theIndex) {
    ModelData_DrawingPiecewiseContour ret = new ModelData_DrawingPiecewiseContour(EvdaRexCorePINVOKE.ModelData_DrawingHatch_Contour(swigCPtr, theIndex), false);
    return ret;
  }

  public ModelData_DrawingHatch.ContourType TypeOfContour(uint theIndex) {
    // The native int is cast without a range check, so an unexpected value yields an unnamed
    // ContourType.
    ModelData_DrawingHatch.ContourType ret = (ModelData_DrawingHatch.ContourType)EvdaRexCorePINVOKE.ModelData_DrawingHatch_TypeOfContour(swigCPtr, theIndex);
    return ret;
  }

  public void SetStyle(ModelData_DrawingHatch.StyleType theStyle) {
    EvdaRexCorePINVOKE.ModelData_DrawingHatch_SetStyle(swigCPtr, (int)theStyle);
  }

  public ModelData_DrawingHatch.StyleType Style() {
    ModelData_DrawingHatch.StyleType ret = (ModelData_DrawingHatch.StyleType)EvdaRexCorePINVOKE.ModelData_DrawingHatch_Style(swigCPtr);
    return ret;
  }

  public void SetPattern(ModelData_DrawingHatch.PatternType thePattern) {
    EvdaRexCorePINVOKE.ModelData_DrawingHatch_SetPattern(swigCPtr, (int)thePattern);
  }

  public ModelData_DrawingHatch.PatternType Pattern() {
    ModelData_DrawingHatch.PatternType ret = (ModelData_DrawingHatch.PatternType)EvdaRexCorePINVOKE.ModelData_DrawingHatch_Pattern(swigCPtr);
    return ret;
  }

  public void SetScale(double theScale) {
    EvdaRexCorePINVOKE.ModelData_DrawingHatch_SetScale(swigCPtr, theScale);
  }

  public double Scale() {
    double ret = EvdaRexCorePINVOKE.ModelData_DrawingHatch_Scale(swigCPtr);
    return ret;
  }

  public void SetAngle(double theAngle) {
    EvdaRexCorePINVOKE.ModelData_DrawingHatch_SetAngle(swigCPtr, theAngle);
  }

  public double Angle() {
    double ret = EvdaRexCorePINVOKE.ModelData_DrawingHatch_Angle(swigCPtr);
    return ret;
  }

  public void AddDefinitionLine(SWIGTYPE_p_ModelData_DrawingHatchDefinitionLine theDefinitionLine) {
    EvdaRexCorePINVOKE.ModelData_DrawingHatch_AddDefinitionLine(swigCPtr, SWIGTYPE_p_ModelData_DrawingHatchDefinitionLine.getCPtr(theDefinitionLine));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public uint NumberOfDefenitionLines() {
    uint ret = EvdaRexCorePINVOKE.ModelData_DrawingHatch_NumberOfDefenitionLines(swigCPtr);
    return ret;
  }

  public SWIGTYPE_p_ModelData_DrawingHatchDefinitionLine DefinitionLine(uint theIndex) {
    // Also a non-owning wrapper, here around the native definition line.
    SWIGTYPE_p_ModelData_DrawingHatchDefinitionLine ret = new SWIGTYPE_p_ModelData_DrawingHatchDefinitionLine(EvdaRexCorePINVOKE.ModelData_DrawingHatch_DefinitionLine(swigCPtr, theIndex), false);
    return ret;
  }

  public static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_DrawingHatch_GetTypeId();
    return ret;
  }

}

}
