/*
 * Sits between ModelData_DrawingElement and geometry kinds such as ModelData_DrawingCurveSet,
 * adding no operations of its own, only a handle and disposal.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {

  public class ModelData_DrawingGeometry : ModelData_DrawingElement {
    private HandleRef swigCPtr;

    /// <summary>
    /// Only this pointer-wrapping constructor exists, so no native geometry object is ever created
    /// from this class.
    /// </summary>
    public ModelData_DrawingGeometry(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingGeometry_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_DrawingGeometry obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    protected override void Dispose(bool disposing) {
      lock(this) {
        if (swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_DrawingGeometry(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        base.Dispose(disposing);
      }
    }
  }

}
