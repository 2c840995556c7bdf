/*
 * Wraps a native diametric dimension defined by two chord points, a dimension end point and a
 * measurement value, with a getter and setter for each through EvdaRexCorePINVOKE. Getters return
 * new point wrappers that own the native point they receive. Point setters rethrow the native
 * pending exception right after the call. Arrow, text and measurement settings come from
 * ModelData_DrawingDimension.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {

  public class ModelData_DrawingDiametricDimension : ModelData_DrawingDimension {
    private HandleRef swigCPtr;

    /// <summary>
    /// The base gets the upcast pointer, and this field keeps the pointer as given.
    /// </summary>
    public ModelData_DrawingDiametricDimension(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingDiametricDimension_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_DrawingDiametricDimension obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    /// <summary>
    /// Deletes the native dimension only when owned, zeroes the handle, then lets the base class
    /// run its own disposal.
    /// </summary>
    protected override void Dispose(bool disposing) {
      lock(this) {
        if (swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_DrawingDiametricDimension(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Creates an empty native dimension owned by this wrapper.
    /// </summary>
    public ModelData_DrawingDiametricDimension() : this(EvdaRexCorePINVOKE.new_ModelData_DrawingDiametricDimension__SWIG_0(), true) {}

    /// <summary>
    /// Null points are sent as zero handles; a native error during construction is rethrown here.
    /// </summary>
    public ModelData_DrawingDiametricDimension(ModelData_Point2d theFirstChordPoint, ModelData_Point2d theSecondChordPoint, ModelData_Point2d theDimensionEndPoint, double theMeasurementValue) : this(EvdaRexCorePINVOKE.new_ModelData_DrawingDiametricDimension__SWIG_1(ModelData_Point2d.getCPtr(theFirstChordPoint), ModelData_Point2d.getCPtr(theSecondChordPoint), ModelData_Point2d.getCPtr(theDimensionEndPoint), theMeasurementValue), true) {
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    /// <summary>
    /// Each call makes a separate wrapper that owns its native point, so each one needs its own
    /// disposal.
    /// </summary>
    public ModelData_Point2d FirstChordPoint() {
      IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingDiametricDimension_FirstChordPoint(swigCPtr);
      return new ModelData_Point2d(cPtr, true);
    }

    public void SetFirstChordPoint(ModelData_Point2d theFirstChordPoint) {
      EvdaRexCorePINVOKE.ModelData_DrawingDiametricDimension_SetFirstChordPoint(swigCPtr, ModelData_Point2d.getCPtr(theFirstChordPoint));
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    public ModelData_Point2d SecondChordPoint() {
      IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingDiametricDimension_SecondChordPoint(swigCPtr);
      return new ModelData_Point2d(cPtr, true);
    }

    public void SetSecondChordPoint(ModelData_Point2d theSecondChordPoint) {
      EvdaRexCorePINVOKE.ModelData_DrawingDiametricDimension_SetSecondChordPoint(swigCPtr, ModelData_Point2d.getCPtr(theSecondChordPoint));
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    public ModelData_Point2d DimensionEndPoint() {
      IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingDiametricDimension_DimensionEndPoint(swigCPtr);
      return new ModelData_Point2d(cPtr, true);
    }

    public void SetDimensionEndPoint(ModelData_Point2d theDimensionEndPoint) {
      EvdaRexCorePINVOKE.ModelData_DrawingDiametricDimension_SetDimensionEndPoint(swigCPtr, ModelData_Point2d.getCPtr(theDimensionEndPoint));
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    /// <summary>
    /// The setter below writes this flag with no pending-exception check after it.
    /// </summary>
    public bool StartsFromCenter() {
      bool ret = EvdaRexCorePINVOKE.ModelData_DrawingDiametricDimension_StartsFromCenter(swigCPtr);
      return ret;
    }

    public void SetStartsFromCenter(bool theStartsFromCenter) {
      EvdaRexCorePINVOKE.ModelData_DrawingDiametricDimension_SetStartsFromCenter(swigCPtr, theStartsFromCenter);
    }

    /// <summary>
    /// Static, so it needs no instance.
    /// </summary>
    public static int GetTypeId() {
      int ret = EvdaRexCorePINVOKE.ModelData_DrawingDiametricDimension_GetTypeId();
      return ret;
    }
  }

}
