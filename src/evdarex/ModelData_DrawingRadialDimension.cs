/*
 * Wraps a native radial dimension described by a center point, a chord point, a dimension end
 * point, a measured value and a flag for starting from the center. Each accessor forwards through
 * EvdaRexCorePINVOKE; point getters return owning wrappers, and the point setters and the point
 * constructor rethrow any native error recorded during the call. Dispose deletes the native object
 * only when this wrapper owns it.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_DrawingRadialDimension : ModelData_DrawingDimension {
  private HandleRef swigCPtr;

  public ModelData_DrawingRadialDimension(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingRadialDimension_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_DrawingRadialDimension obj) {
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
          EvdaRexCorePINVOKE.delete_ModelData_DrawingRadialDimension(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_DrawingRadialDimension() : this(EvdaRexCorePINVOKE.new_ModelData_DrawingRadialDimension__SWIG_0(), true) {
  }

  /// <summary>
  /// Center, chord and dimension end points plus the measured value; native errors from
  /// construction are thrown once the native object exists.
  /// </summary>
  public ModelData_DrawingRadialDimension(ModelData_Point2d theCenterPoint, ModelData_Point2d theChordPoint, ModelData_Point2d theDimensionEndPoint, double theMeasurementValue) : this(EvdaRexCorePINVOKE.new_ModelData_DrawingRadialDimension__SWIG_1(ModelData_Point2d.getCPtr(theCenterPoint), ModelData_Point2d.getCPtr(theChordPoint), ModelData_Point2d.getCPtr(theDimensionEndPoint), theMeasurementValue), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point2d CenterPoint() {
    // Wrapped as owning, as are ChordPoint and DimensionEndPoint, so each call returns a separate
    // wrapper.
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingRadialDimension_CenterPoint(swigCPtr);
    ModelData_Point2d ret = new ModelData_Point2d(cPtr, true);
    return ret;
  }

  public void SetCenterPoint(ModelData_Point2d theCenterPoint) {
    // Null points reach native code as null pointers; recorded native errors are thrown here, as
    // in the other two point setters.
    EvdaRexCorePINVOKE.ModelData_DrawingRadialDimension_SetCenterPoint(swigCPtr, ModelData_Point2d.getCPtr(theCenterPoint));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point2d ChordPoint() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingRadialDimension_ChordPoint(swigCPtr);
    ModelData_Point2d ret = new ModelData_Point2d(cPtr, true);
    return ret;
  }

  public void SetChordPoint(ModelData_Point2d theChordPoint) {
    EvdaRexCorePINVOKE.ModelData_DrawingRadialDimension_SetChordPoint(swigCPtr, ModelData_Point2d.getCPtr(theChordPoint));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point2d DimensionEndPoint() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingRadialDimension_DimensionEndPoint(swigCPtr);
    ModelData_Point2d ret = new ModelData_Point2d(cPtr, true);
    return ret;
  }

  public void SetDimensionEndPoint(ModelData_Point2d theDimensionEndPoint) {
    EvdaRexCorePINVOKE.ModelData_DrawingRadialDimension_SetDimensionEndPoint(swigCPtr, ModelData_Point2d.getCPtr(theDimensionEndPoint));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public bool StartsFromCenter() {
    bool ret = EvdaRexCorePINVOKE.ModelData_DrawingRadialDimension_StartsFromCenter(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Forwards the flag with no error check; StartsFromCenter reads it back from native state.
  /// </summary>
  public void SetStartsFromCenter(bool theStartsFromCenter) {
    EvdaRexCorePINVOKE.ModelData_DrawingRadialDimension_SetStartsFromCenter(swigCPtr, theStartsFromCenter);
  }

  /// <summary>
  /// Static, so it needs no instance.
  /// </summary>
  public static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_DrawingRadialDimension_GetTypeId();
    return ret;
  }

}

}
