/*
 * Wraps a native set of 2D curves as a drawing geometry element, adding curves, counting them and
 * fetching one by index through EvdaRexCorePINVOKE. Disposal follows the same owned-handle rule as
 * the other wrappers.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {

  public class ModelData_DrawingCurveSet : ModelData_DrawingGeometry {
    private HandleRef swigCPtr;

    public ModelData_DrawingCurveSet(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingCurveSet_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_DrawingCurveSet obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    protected override void Dispose(bool disposing) {
      lock(this) {
        if (swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_DrawingCurveSet(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        base.Dispose(disposing);
      }
    }

    public ModelData_DrawingCurveSet() : this(EvdaRexCorePINVOKE.new_ModelData_DrawingCurveSet(), true) {}

    /// <summary>
    /// No pending-exception check follows this call, so this method does not rethrow native errors.
    /// </summary>
    public void AddCurve(ModelData_Curve2d theCurve) {
      EvdaRexCorePINVOKE.ModelData_DrawingCurveSet_AddCurve(swigCPtr, ModelData_Curve2d.getCPtr(theCurve));
    }

    public uint NumberOfCurves() {
      uint ret = EvdaRexCorePINVOKE.ModelData_DrawingCurveSet_NumberOfCurves(swigCPtr);
      return ret;
    }

    /// <summary>
    /// A zero pointer from the native side becomes null. Any other result is wrapped with
    /// ownership, so disposing it deletes that native curve object.
    /// </summary>
    public ModelData_Curve2d Curve(uint theIndex) {
      IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingCurveSet_Curve(swigCPtr, theIndex);
      return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve2d(cPtr, true);
    }

    public static int GetTypeId() {
      int ret = EvdaRexCorePINVOKE.ModelData_DrawingCurveSet_GetTypeId();
      return ret;
    }
  }

}
