/*
 * Wraps a native two-dimensional placement built from a 2d location and reference direction, with
 * an optional theCCW flag, and exposes its location and its X and Y directions. Lifetime works as
 * in the other placement wrappers: swigCMemOwn decides whether Dispose, called directly or from
 * the finalizer, deletes the native object, and the delete happens at most once.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Axis2Placement2d : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  
  public ModelData_Axis2Placement2d(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Axis2Placement2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Axis2Placement2d() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Clears ownership before the native delete and zeroes the handle afterwards, so a second call
  /// does nothing.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Axis2Placement2d(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_Axis2Placement2d() : this(EvdaRexCorePINVOKE.new_ModelData_Axis2Placement2d__SWIG_0(), true) {
  }

  /// <summary>
  /// theCCW is forwarded to the native constructor; the two-argument overload below calls a
  /// different native entry that takes no such flag.
  /// </summary>
  public ModelData_Axis2Placement2d(ModelData_Point2d theLocation, ModelData_Direction2d theRefDirection, bool theCCW) : this(EvdaRexCorePINVOKE.new_ModelData_Axis2Placement2d__SWIG_1(ModelData_Point2d.getCPtr(theLocation), ModelData_Direction2d.getCPtr(theRefDirection), theCCW), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Axis2Placement2d(ModelData_Point2d theLocation, ModelData_Direction2d theRefDirection) : this(EvdaRexCorePINVOKE.new_ModelData_Axis2Placement2d__SWIG_2(ModelData_Point2d.getCPtr(theLocation), ModelData_Direction2d.getCPtr(theRefDirection)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Each getter wraps the returned pointer with the owning flag set, so the caller must dispose
  /// the result.
  /// </summary>
  public ModelData_Point2d Location() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis2Placement2d_Location(swigCPtr);
    return new ModelData_Point2d(cPtr, true);
  }

  public ModelData_Direction2d XDirection() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis2Placement2d_XDirection(swigCPtr);
    return new ModelData_Direction2d(cPtr, true);
  }

  public ModelData_Direction2d YDirection() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis2Placement2d_YDirection(swigCPtr);
    return new ModelData_Direction2d(cPtr, true);
  }

}

}
