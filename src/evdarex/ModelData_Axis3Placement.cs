/*
 * Wraps a native placement built from a location, an axis and a reference direction, or converted
 * from a ModelData_Axis2Placement, and adds an IsRightHanded query to the usual frame getters.
 * Ownership and disposal follow the other placement wrappers, with the HandleRef zeroed and
 * swigCMemOwn cleared so the native object is deleted at most once. Transform, Mirror, Rotate and
 * Translate return nothing and pass this wrapper's handle, while Transformed, Rotated and
 * Translated return a new owning wrapper. A pending-exception check follows each native call that
 * can fail.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Axis3Placement : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  
  /// <summary>
  /// Adopts an existing native pointer; only when cMemoryOwn is true will Dispose delete it.
  /// </summary>
  public ModelData_Axis3Placement(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Axis3Placement obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Axis3Placement() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The lock serializes Dispose calls on one wrapper; clearing the flag before deleting and
  /// zeroing the handle afterwards prevents a double delete.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Axis3Placement(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_Axis3Placement() : this(EvdaRexCorePINVOKE.new_ModelData_Axis3Placement__SWIG_0(), true) {
  }

  public ModelData_Axis3Placement(ModelData_Point theLocation, ModelData_Direction theAxis, ModelData_Direction theRefDirection) : this(EvdaRexCorePINVOKE.new_ModelData_Axis3Placement__SWIG_1(ModelData_Point.getCPtr(theLocation), ModelData_Direction.getCPtr(theAxis), ModelData_Direction.getCPtr(theRefDirection)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Builds from a two-axis placement through its own native constructor; a null theOther reaches
  /// the native side as a null pointer.
  /// </summary>
  public ModelData_Axis3Placement(ModelData_Axis2Placement theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Axis3Placement__SWIG_2(ModelData_Axis2Placement.getCPtr(theOther)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point Location() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis3Placement_Location(swigCPtr);
    return new ModelData_Point(cPtr, true);
  }

  public ModelData_Direction Axis() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis3Placement_Axis(swigCPtr);
    return new ModelData_Direction(cPtr, true);
  }

  public ModelData_Direction XDirection() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis3Placement_XDirection(swigCPtr);
    return new ModelData_Direction(cPtr, true);
  }

  public ModelData_Direction YDirection() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Axis3Placement_YDirection(swigCPtr);
    return new ModelData_Direction(cPtr, true);
  }

  /// <summary>
  /// The answer comes from the native call alone, and no pending-exception check follows it.
  /// </summary>
  public bool IsRightHanded() {
    bool ret = EvdaRexCorePINVOKE.ModelData_Axis3Placement_IsRightHanded(swigCPtr);
    return ret;
  }

  public void Transform(ModelData_Transformation theTransformation) {
    EvdaRexCorePINVOKE.ModelData_Axis3Placement_Transform(swigCPtr, ModelData_Transformation.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The new wrapper exists before the pending-exception check, so a throw leaves it to its
  /// finalizer.
  /// </summary>
  public ModelData_Axis3Placement Transformed(ModelData_Transformation theTransformation) {
    ModelData_Axis3Placement ret = new ModelData_Axis3Placement(EvdaRexCorePINVOKE.ModelData_Axis3Placement_Transformed(swigCPtr, ModelData_Transformation.getCPtr(theTransformation)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// This point-based Mirror and the two placement-based overloads each reach a separate native
  /// entry.
  /// </summary>
  public void Mirror(ModelData_Point theAxis) {
    EvdaRexCorePINVOKE.ModelData_Axis3Placement_Mirror__SWIG_0(swigCPtr, ModelData_Point.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Mirror(ModelData_Axis1Placement theAxis) {
    EvdaRexCorePINVOKE.ModelData_Axis3Placement_Mirror__SWIG_1(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Mirror(ModelData_Axis2Placement theAxis) {
    EvdaRexCorePINVOKE.ModelData_Axis3Placement_Mirror__SWIG_2(swigCPtr, ModelData_Axis2Placement.getCPtr(theAxis));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Rotates about a one-axis placement, with theAngle forwarded without conversion.
  /// </summary>
  public void Rotate(ModelData_Axis1Placement theAxis, double theAngle) {
    EvdaRexCorePINVOKE.ModelData_Axis3Placement_Rotate(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Axis3Placement Rotated(ModelData_Axis1Placement theAxis, double theAngle) {
    ModelData_Axis3Placement ret = new ModelData_Axis3Placement(EvdaRexCorePINVOKE.ModelData_Axis3Placement_Rotated(swigCPtr, ModelData_Axis1Placement.getCPtr(theAxis), theAngle), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void Translate(ModelData_Vector theVector) {
    EvdaRexCorePINVOKE.ModelData_Axis3Placement_Translate(swigCPtr, ModelData_Vector.getCPtr(theVector));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Returns a new owning wrapper; Translate above takes the same vector but returns nothing.
  /// </summary>
  public ModelData_Axis3Placement Translated(ModelData_Vector theVector) {
    ModelData_Axis3Placement ret = new ModelData_Axis3Placement(EvdaRexCorePINVOKE.ModelData_Axis3Placement_Translated(swigCPtr, ModelData_Vector.getCPtr(theVector)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
