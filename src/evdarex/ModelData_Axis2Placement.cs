/*
 * Wraps a native placement built from a location, a main axis direction and a reference direction,
 * giving managed code its frame queries and transformations. A HandleRef and the swigCMemOwn flag
 * control lifetime, and Dispose, whether called directly or from the finalizer, releases the
 * native object at most once. XOY, YOZ and ZOX wrap native factory results, while Location, Axis,
 * XDirection and YDirection each wrap the pointer the native side returns. Each transformation
 * call is followed by a pending-exception check, and Transformed, Rotated and Translated return a
 * new owning wrapper instead of returning nothing.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Axis2Placement : IDisposable {
  /// <summary>
  /// HandleRef keeps this wrapper reachable for the duration of each platform invoke call that
  /// receives it.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Set from the constructor's cMemoryOwn and cleared once the native object has been deleted.
  /// </summary>
  protected bool swigCMemOwn;
  
  /// <summary>
  /// With cMemoryOwn false the wrapper borrows the pointer and Dispose leaves the native object
  /// alive.
  /// </summary>
  public ModelData_Axis2Placement(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Axis2Placement obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs Dispose(false) when the wrapper is collected without an explicit Dispose.
  /// </summary>
  ~ModelData_Axis2Placement() {
    Dispose(false);
  }

  /// <summary>
  /// SuppressFinalize stops the finalizer from repeating the work done here.
  /// </summary>
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Ownership is cleared before the native delete and the handle zeroed afterwards, so repeated or
  /// concurrent calls under the lock delete at most once.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Axis2Placement(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_Axis2Placement() : this(EvdaRexCorePINVOKE.new_ModelData_Axis2Placement__SWIG_0(), true) {
  }

  /// <summary>
  /// theAxis and theRefDirection go to the native constructor as separate arguments, with no
  /// validation on the managed side.
  /// </summary>
  public ModelData_Axis2Placement(ModelData_Point theLocation, ModelData_Direction theAxis, ModelData_Direction theRefDirection) : this(EvdaRexCorePINVOKE.new_ModelData_Axis2Placement__SWIG_1(ModelData_Point.getCPtr(theLocation), ModelData_Direction.getCPtr(theAxis), ModelData_Direction.getCPtr(theRefDirection)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Every factory call wraps the returned pointer in a new owning wrapper; YOZ and ZOX follow the
  /// same pattern.
  /// </summary>
  public static ModelData_Axis2Placement XOY() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis2Placement_XOY();
    return new ModelData_Axis2Placement(cPtr, true);
  }

  public static ModelData_Axis2Placement YOZ() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis2Placement_YOZ();
    return new ModelData_Axis2Placement(cPtr, true);
  }

  public static ModelData_Axis2Placement ZOX() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis2Placement_ZOX();
    return new ModelData_Axis2Placement(cPtr, true);
  }

  /// <summary>
  /// Each getter from here down wraps the returned pointer with the owning flag set, leaving
  /// disposal to the caller.
  /// </summary>
  public ModelData_Point Location() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis2Placement_Location(swigCPtr);
    return new ModelData_Point(cPtr, true);
  }

  public ModelData_Direction Axis() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis2Placement_Axis(swigCPtr);
    return new ModelData_Direction(cPtr, true);
  }

  public ModelData_Direction XDirection() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis2Placement_XDirection(swigCPtr);
    return new ModelData_Direction(cPtr, true);
  }

  public ModelData_Direction YDirection() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis2Placement_YDirection(swigCPtr);
    return new ModelData_Direction(cPtr, true);
  }

  /// <summary>
  /// Returns nothing and passes this wrapper's own handle; Transformed below returns a new owning
  /// wrapper instead.
  /// </summary>
  public void Transform(ModelData_Transformation theTransformation) {
    EvdaRexCorePINVOKE.ModelData_Axis2Placement_Transform(swigCPtr, ModelData_Transformation.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Axis2Placement Transformed(ModelData_Transformation theTransformation) {
    // The wrapper is created before the pending-exception check, so a throw leaves it to be
    // released by its finalizer.
    ModelData_Axis2Placement ret = new ModelData_Axis2Placement(EvdaRexCorePINVOKE.ModelData_Axis2Placement_Transformed(swigCPtr, ModelData_Transformation.getCPtr(theTransformation)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Despite its name, theAxis here is a point; the other two Mirror overloads take one-axis and
  /// two-axis placements.
  /// </summary>
  public void Mirror(ModelData_Point theAxis) {
    EvdaRexCorePINVOKE.ModelData_Axis2Placement_Mirror__SWIG_0(swigCPtr, ModelData_Point.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Mirror(ModelData_Axis1Placement theAxis) {
    EvdaRexCorePINVOKE.ModelData_Axis2Placement_Mirror__SWIG_1(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Mirror(ModelData_Axis2Placement theAxis) {
    EvdaRexCorePINVOKE.ModelData_Axis2Placement_Mirror__SWIG_2(swigCPtr, ModelData_Axis2Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Rotation is always about a one-axis placement, with theAngle forwarded unchanged.
  /// </summary>
  public void Rotate(ModelData_Axis1Placement theAxis, double theAngle) {
    EvdaRexCorePINVOKE.ModelData_Axis2Placement_Rotate(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Axis2Placement Rotated(ModelData_Axis1Placement theAxis, double theAngle) {
    ModelData_Axis2Placement ret = new ModelData_Axis2Placement(EvdaRexCorePINVOKE.ModelData_Axis2Placement_Rotated(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void Translate(ModelData_Vector theVector) {
    EvdaRexCorePINVOKE.ModelData_Axis2Placement_Translate(swigCPtr, ModelData_Vector.getCPtr(theVector));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Axis2Placement Translated(ModelData_Vector theVector) {
    ModelData_Axis2Placement ret = new ModelData_Axis2Placement(EvdaRexCorePINVOKE.ModelData_Axis2Placement_Translated(swigCPtr, ModelData_Vector.getCPtr(theVector)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
