/*
 * Wraps a native one-axis placement, built from a location point and a direction, and exposes its
 * queries and transformations to managed code. Each wrapper keeps a HandleRef to the native object
 * and a flag saying whether it must delete it; Dispose, called directly or from the finalizer,
 * releases the native object at most once. Transform, Rotate and Translate return nothing and work
 * on this wrapper's native object, while Transformed, Rotated and Translated return a new owning
 * wrapper. Every call that can fail on the native side is followed by a check that rethrows the
 * pending exception.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Axis1Placement : IDisposable {
  /// <summary>
  /// HandleRef keeps this wrapper reachable until each platform invoke call that receives it has
  /// returned.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper must delete the native object; cleared during disposal.
  /// </summary>
  protected bool swigCMemOwn;
  
  /// <summary>
  /// Adopts an existing native pointer; with cMemoryOwn false the wrapper only borrows it and
  /// Dispose never deletes it.
  /// </summary>
  public ModelData_Axis1Placement(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null argument maps to a zero handle, which the native calls receive as a null pointer.
  /// </summary>
  public static HandleRef getCPtr(ModelData_Axis1Placement obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Finalizer path: passes false and deletes the native object only if Dispose was not already
  /// called.
  /// </summary>
  ~ModelData_Axis1Placement() {
    Dispose(false);
  }

  /// <summary>
  /// SuppressFinalize keeps the finalizer from running again after an explicit Dispose.
  /// </summary>
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The lock serializes concurrent Dispose calls on one wrapper; clearing swigCMemOwn before the
  /// delete and then zeroing the handle makes every later call do nothing.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Axis1Placement(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// The default native constructor reports no pending exception here, so no check follows.
  /// </summary>
  public ModelData_Axis1Placement() : this(EvdaRexCorePINVOKE.new_ModelData_Axis1Placement__SWIG_0(), true) {
  }

  public ModelData_Axis1Placement(ModelData_Point theLocation, ModelData_Direction theDirection) : this(EvdaRexCorePINVOKE.new_ModelData_Axis1Placement__SWIG_1(ModelData_Point.getCPtr(theLocation), ModelData_Direction.getCPtr(theDirection)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Wraps the returned pointer with the owning flag set, so the caller is responsible for
  /// disposing the result.
  /// </summary>
  public ModelData_Point Location() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis1Placement_Location(swigCPtr);
    return new ModelData_Point(cPtr, true);
  }

  public ModelData_Direction Direction() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis1Placement_Direction(swigCPtr);
    return new ModelData_Direction(cPtr, true);
  }

  /// <summary>
  /// theAllowOpposite is forwarded with both tolerances; the three-argument overload below calls a
  /// separate native entry that takes no such flag.
  /// </summary>
  public bool IsCoaxial(ModelData_Axis1Placement theOther, double theAngularTolerance, double theDistanceTolerance, bool theAllowOpposite) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Axis1Placement_IsCoaxial__SWIG_0(swigCPtr, ModelData_Axis1Placement.getCPtr(theOther), theAngularTolerance, theDistanceTolerance, theAllowOpposite);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool IsCoaxial(ModelData_Axis1Placement theOther, double theAngularTolerance, double theDistanceTolerance) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Axis1Placement_IsCoaxial__SWIG_1(swigCPtr, ModelData_Axis1Placement.getCPtr(theOther), theAngularTolerance, theDistanceTolerance);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Each call wraps the factory's pointer in a new wrapper that owns it; OY and OZ follow the same
  /// pattern.
  /// </summary>
  public static ModelData_Axis1Placement OX() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis1Placement_OX();
    return new ModelData_Axis1Placement(cPtr, true);
  }

  public static ModelData_Axis1Placement OY() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis1Placement_OY();
    return new ModelData_Axis1Placement(cPtr, true);
  }

  public static ModelData_Axis1Placement OZ() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis1Placement_OZ();
    return new ModelData_Axis1Placement(cPtr, true);
  }

  /// <summary>
  /// Returns nothing and passes this wrapper's handle to the native call; Transformed takes the
  /// same arguments but returns a new owning wrapper.
  /// </summary>
  public void Transform(ModelData_Transformation theTransformation) {
    EvdaRexCorePINVOKE.ModelData_Axis1Placement_Transform(swigCPtr, ModelData_Transformation.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Axis1Placement Transformed(ModelData_Transformation theTransformation) {
    // The wrapper is built before the pending-exception check, so if the check throws, that
    // wrapper is left to its finalizer.
    ModelData_Axis1Placement ret = new ModelData_Axis1Placement(EvdaRexCorePINVOKE.ModelData_Axis1Placement_Transformed(swigCPtr, ModelData_Transformation.getCPtr(theTransformation)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The three Mirror overloads differ only in whether the mirror element is a point, a one-axis or
  /// a two-axis placement, each reaching its own native entry.
  /// </summary>
  public void Mirror(ModelData_Point thePoint) {
    EvdaRexCorePINVOKE.ModelData_Axis1Placement_Mirror__SWIG_0(swigCPtr, ModelData_Point.getCPtr(thePoint));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Mirror(ModelData_Axis1Placement theAxis) {
    EvdaRexCorePINVOKE.ModelData_Axis1Placement_Mirror__SWIG_1(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Mirror(ModelData_Axis2Placement theAxis) {
    EvdaRexCorePINVOKE.ModelData_Axis1Placement_Mirror__SWIG_2(swigCPtr, ModelData_Axis2Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// theAngle is passed to the native call unchanged, with no conversion or range check here.
  /// </summary>
  public void Rotate(ModelData_Axis1Placement theAxis, double theAngle) {
    EvdaRexCorePINVOKE.ModelData_Axis1Placement_Rotate(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Axis1Placement Rotated(ModelData_Axis1Placement theAxis, double theAngle) {
    ModelData_Axis1Placement ret = new ModelData_Axis1Placement(EvdaRexCorePINVOKE.ModelData_Axis1Placement_Rotated(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void Translate(ModelData_Vector theVector) {
    EvdaRexCorePINVOKE.ModelData_Axis1Placement_Translate(swigCPtr, ModelData_Vector.getCPtr(theVector));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Axis1Placement Translated(ModelData_Vector theVector) {
    ModelData_Axis1Placement ret = new ModelData_Axis1Placement(EvdaRexCorePINVOKE.ModelData_Axis1Placement_Translated(swigCPtr, ModelData_Vector.getCPtr(theVector)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
