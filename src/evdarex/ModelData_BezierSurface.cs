/*
 * Wraps a native Bezier surface as a ModelData_Surface. It reads degrees, pole counts, poles and
 * weights from the native object, and builds new surfaces from a pole list with U and V pole
 * counts, optionally with weights. The array-taking constructors copy their arrays into
 * ModelData_PointList and ModelData_DoubleList and delegate to the list constructors. Those
 * constructors create the native surface, take ownership, and then rethrow any pending native
 * error. Cast turns a base surface wrapper into this type or returns null.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {
public class ModelData_BezierSurface : ModelData_Surface {
  private HandleRef swigCPtr;

  public ModelData_BezierSurface(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_BezierSurface_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_BezierSurface obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// This deletes through delete_ModelData_BezierSurface when owned and clears swigCMemOwn first.
  /// ModelData_Surface.Dispose, which checks that same flag, then only zeroes its own handle and
  /// deletes nothing more.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BezierSurface(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public int UDegree() {
    int ret = EvdaRexCorePINVOKE.ModelData_BezierSurface_UDegree(swigCPtr);
    return ret;
  }

  public int VDegree() {
    int ret = EvdaRexCorePINVOKE.ModelData_BezierSurface_VDegree(swigCPtr);
    return ret;
  }

  public int NumberOfUPoles() {
    int ret = EvdaRexCorePINVOKE.ModelData_BezierSurface_NumberOfUPoles(swigCPtr);
    return ret;
  }

  public int NumberOfVPoles() {
    int ret = EvdaRexCorePINVOKE.ModelData_BezierSurface_NumberOfVPoles(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Each call returns a new owning ModelData_Point wrapper. The two indices go to the native call
  /// unchecked.
  /// </summary>
  public ModelData_Point Pole(int theUIndex, int theVIndex) {
    ModelData_Point ret = new ModelData_Point(EvdaRexCorePINVOKE.ModelData_BezierSurface_Pole(swigCPtr, theUIndex, theVIndex), true);
    return ret;
  }

  public double Weight(int theUIndex, int theVIndex) {
    double ret = EvdaRexCorePINVOKE.ModelData_BezierSurface_Weight(swigCPtr, theUIndex, theVIndex);
    return ret;
  }

  /// <summary>
  /// This returns null when the native cast yields a zero pointer. Otherwise it returns a second
  /// owning wrapper, separate from theBase, and each of the two must be disposed on its own.
  /// </summary>
  public static ModelData_BezierSurface Cast(ModelData_Surface theBase) {
    IntPtr tmpCPtr = EvdaRexCorePINVOKE.ModelData_BezierSurface_Cast(ModelData_Surface.getCPtr(theBase));
    return (tmpCPtr == IntPtr.Zero) ? null : new ModelData_BezierSurface(tmpCPtr, true);
  }

  /// <summary>
  /// The native surface is created in the constructor initializer. The pending-error check in the
  /// body therefore runs only after the wrapper already holds the pointer and ownership.
  /// </summary>
  public ModelData_BezierSurface(ModelData_PointList thePoles, int theNumberOfUPoles, int theNumberOfVPoles) : this(EvdaRexCorePINVOKE.new_ModelData_BezierSurface__SWIG_0(ModelData_PointList.getCPtr(thePoles), theNumberOfUPoles, theNumberOfVPoles), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_BezierSurface(ModelData_PointList thePoles, ModelData_DoubleList thePoleWeights, int theNumberOfUPoles, int theNumberOfVPoles) : this(EvdaRexCorePINVOKE.new_ModelData_BezierSurface__SWIG_1(ModelData_PointList.getCPtr(thePoles), ModelData_DoubleList.getCPtr(thePoleWeights), theNumberOfUPoles, theNumberOfVPoles), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_PointList Poles() {
    ModelData_PointList ret = new ModelData_PointList(EvdaRexCorePINVOKE.ModelData_BezierSurface_Poles(swigCPtr), true);
    return ret;
  }

  public ModelData_DoubleList Weights() {
    ModelData_DoubleList ret = new ModelData_DoubleList(EvdaRexCorePINVOKE.ModelData_BezierSurface_Weights(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// This converts the array to a ModelData_PointList and defers to the list overload, so the same
  /// native creation and pending-error check apply. The overload below does the same for the
  /// weights array.
  /// </summary>
  public ModelData_BezierSurface(ModelData_Point[] thePoles, int theNumberOfUPoles, int theNumberOfVPoles) : 
    this(new ModelData_PointList(thePoles), theNumberOfUPoles, theNumberOfVPoles) {
  }
  public ModelData_BezierSurface(ModelData_Point[] thePoles, double[] thePoleWeights, int theNumberOfUPoles, int theNumberOfVPoles) : 
    this(new ModelData_PointList(thePoles), new ModelData_DoubleList(thePoleWeights), theNumberOfUPoles, theNumberOfVPoles) {
  }


}

}
