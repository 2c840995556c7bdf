/*
 * Wraps a native linear dimension defined by two reference points, a dimension line point, a
 * measured value and a rotation type, with every accessor forwarding through EvdaRexCorePINVOKE.
 * Point getters hand back owning wrappers, point setters pass the new point by native handle and
 * rethrow native errors, and rotation travels as an int. Disposal deletes the native dimension
 * only if this wrapper owns it.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_DrawingLinearDimension : ModelData_DrawingDimension {
  private HandleRef swigCPtr;

  public ModelData_DrawingLinearDimension(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingLinearDimension_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_DrawingLinearDimension obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The ownership flag is cleared before the native delete and the handle zeroed under the lock,
  /// so a repeated call skips the delete.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_DrawingLinearDimension(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Sent to native code as ints: Horizontal 0, Vertical 1, Aligned 2.
  /// </summary>
  public enum RotationType {
    Horizontal,
    Vertical,
    Aligned
  }

  public ModelData_DrawingLinearDimension() : this(EvdaRexCorePINVOKE.new_ModelData_DrawingLinearDimension__SWIG_0(), true) {
  }

  /// <summary>
  /// Takes two reference points, the point fixing the dimension line, the measured value and a
  /// rotation; native errors from construction are thrown once the native object has been made.
  /// </summary>
  public ModelData_DrawingLinearDimension(ModelData_Point2d theFirstReferencePoint, ModelData_Point2d theSecondReferencePoint, ModelData_Point2d theDimensionLinePoint, double theMeasurementValue, ModelData_DrawingLinearDimension.RotationType theRotation) : this(EvdaRexCorePINVOKE.new_ModelData_DrawingLinearDimension__SWIG_1(ModelData_Point2d.getCPtr(theFirstReferencePoint), ModelData_Point2d.getCPtr(theSecondReferencePoint), ModelData_Point2d.getCPtr(theDimensionLinePoint), theMeasurementValue, (int)theRotation), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Same as the previous constructor without the rotation argument, so the native overload chooses
  /// the rotation.
  /// </summary>
  public ModelData_DrawingLinearDimension(ModelData_Point2d theFirstReferencePoint, ModelData_Point2d theSecondReferencePoint, ModelData_Point2d theDimensionLinePoint, double theMeasurementValue) : this(EvdaRexCorePINVOKE.new_ModelData_DrawingLinearDimension__SWIG_2(ModelData_Point2d.getCPtr(theFirstReferencePoint), ModelData_Point2d.getCPtr(theSecondReferencePoint), ModelData_Point2d.getCPtr(theDimensionLinePoint), theMeasurementValue), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point2d FirstReferencePoint() {
    // Each call wraps the native pointer it returns as owning, so every returned point is a
    // distinct wrapper responsible for that native point.
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingLinearDimension_FirstReferencePoint(swigCPtr);
    ModelData_Point2d ret = new ModelData_Point2d(cPtr, true);
    return ret;
  }

  public void SetFirstReferencePoint(ModelData_Point2d theFirstReferencePoint) {
    // The point is passed by native handle, a null point becomes a null pointer, and recorded
    // native errors are thrown here.
    EvdaRexCorePINVOKE.ModelData_DrawingLinearDimension_SetFirstReferencePoint(swigCPtr, ModelData_Point2d.getCPtr(theFirstReferencePoint));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point2d SecondReferencePoint() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingLinearDimension_SecondReferencePoint(swigCPtr);
    ModelData_Point2d ret = new ModelData_Point2d(cPtr, true);
    return ret;
  }

  public void SetSecondReferencePoint(ModelData_Point2d theSecondReferencePoint) {
    EvdaRexCorePINVOKE.ModelData_DrawingLinearDimension_SetSecondReferencePoint(swigCPtr, ModelData_Point2d.getCPtr(theSecondReferencePoint));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point2d DimensionLinePoint() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingLinearDimension_DimensionLinePoint(swigCPtr);
    ModelData_Point2d ret = new ModelData_Point2d(cPtr, true);
    return ret;
  }

  public void SetDimensionLinePoint(ModelData_Point2d theDimensionLinePoint) {
    EvdaRexCorePINVOKE.ModelData_DrawingLinearDimension_SetDimensionLinePoint(swigCPtr, ModelData_Point2d.getCPtr(theDimensionLinePoint));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_DrawingLinearDimension.RotationType Rotation() {
    // Cast from the native int without validation; for example 2 maps to Aligned and 5 to an
    // unnamed value.
    ModelData_DrawingLinearDimension.RotationType ret = (ModelData_DrawingLinearDimension.RotationType)EvdaRexCorePINVOKE.ModelData_DrawingLinearDimension_Rotation(swigCPtr);
    return ret;
  }

  public void SetRotation(ModelData_DrawingLinearDimension.RotationType theRotation) {
    EvdaRexCorePINVOKE.ModelData_DrawingLinearDimension_SetRotation(swigCPtr, (int)theRotation);
  }

  /// <summary>
  /// Static, so it can be called without an instance.
  /// </summary>
  public static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_DrawingLinearDimension_GetTypeId();
    return ret;
  }

}

}
