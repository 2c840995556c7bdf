/*
 * Wraps a native set of 2D points that grows through AddPoint and is read back by index, with the
 * count and the storage kept on the native side and ownership handled by Dispose.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_DrawingPointSet : ModelData_DrawingGeometry {
  private HandleRef swigCPtr;

  public ModelData_DrawingPointSet(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingPointSet_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_DrawingPointSet obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_DrawingPointSet(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_DrawingPointSet() : this(EvdaRexCorePINVOKE.new_ModelData_DrawingPointSet(), true) {
  }

  /// <summary>
  /// The point goes over by native handle; native errors recorded during the call are thrown after
  /// it returns.
  /// </summary>
  public void AddPoint(ModelData_Point2d thePoint) {
    EvdaRexCorePINVOKE.ModelData_DrawingPointSet_AddPoint(swigCPtr, ModelData_Point2d.getCPtr(thePoint));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public uint NumberOfPoints() {
    uint ret = EvdaRexCorePINVOKE.ModelData_DrawingPointSet_NumberOfPoints(swigCPtr);
    return ret;
  }

  public ModelData_Point2d Point(uint theIndex) {
    // Each call returns a new owning wrapper for the native point at that index; the index is not
    // checked on the managed side.
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingPointSet_Point(swigCPtr, theIndex);
    ModelData_Point2d ret = new ModelData_Point2d(cPtr, true);
    return ret;
  }

  public static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_DrawingPointSet_GetTypeId();
    return ret;
  }

}

}
