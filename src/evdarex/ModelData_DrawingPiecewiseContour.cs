/*
 * Wraps a native contour built from 2D curves appended one at a time, either trimmed curves or
 * B-spline curves, and read back by index. Closedness and the curve count are answered by native
 * code, and the wrapper only forwards calls.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_DrawingPiecewiseContour : ModelData_DrawingGeometry {
  private HandleRef swigCPtr;

  public ModelData_DrawingPiecewiseContour(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingPiecewiseContour_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_DrawingPiecewiseContour obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The ownership flag is cleared before the native delete and the handle zeroed under the lock,
  /// so a second call skips the delete.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_DrawingPiecewiseContour(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_DrawingPiecewiseContour() : this(EvdaRexCorePINVOKE.new_ModelData_DrawingPiecewiseContour(), true) {
  }

  public bool IsClosed() {
    bool ret = EvdaRexCorePINVOKE.ModelData_DrawingPiecewiseContour_IsClosed(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Returns the native result unchanged; neither AddCurve overload checks for a pending native
  /// error.
  /// </summary>
  public bool AddCurve(ModelData_TrimmedCurve2d theCurve) {
    bool ret = EvdaRexCorePINVOKE.ModelData_DrawingPiecewiseContour_AddCurve__SWIG_0(swigCPtr, ModelData_TrimmedCurve2d.getCPtr(theCurve));
    return ret;
  }

  public bool AddCurve(ModelData_BSplineCurve2d theCurve) {
    bool ret = EvdaRexCorePINVOKE.ModelData_DrawingPiecewiseContour_AddCurve__SWIG_1(swigCPtr, ModelData_BSplineCurve2d.getCPtr(theCurve));
    return ret;
  }

  public uint NumberOfCurves() {
    uint ret = EvdaRexCorePINVOKE.ModelData_DrawingPiecewiseContour_NumberOfCurves(swigCPtr);
    return ret;
  }

  public ModelData_Curve2d Curve(uint theIndex) {
    IntPtr ret = EvdaRexCorePINVOKE.ModelData_DrawingPiecewiseContour_Curve(swigCPtr, theIndex);
    // A zero pointer yields null; otherwise the curve comes back as an owning wrapper typed as
    // ModelData_Curve2d, whichever overload added it.
    return (ret == IntPtr.Zero) ? null : new ModelData_Curve2d(ret, true);
  }

  public static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_DrawingPiecewiseContour_GetTypeId();
    return ret;
  }

}

}
