/*
 * Wraps a native BIM element, sitting between ModelData_BIMBaseObject and the geometry and
 * construction element wrappers. It keeps its own handle alongside the upcast one held by the
 * base. Its Dispose clears ownership before calling base.Dispose, so
 * ModelData_BIMBaseObject.Dispose, which runs after it, finds ownership already cleared.
 * CompareType sends any base object's handle to the native check.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {
public class ModelData_BIMElement : ModelData_BIMBaseObject {
  private HandleRef swigCPtr;

  public ModelData_BIMElement(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_BIMElement_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_BIMElement obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BIMElement(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_BIMElement() : this(EvdaRexCorePINVOKE.new_ModelData_BIMElement(), true) {
  }

  public static bool CompareType(ModelData_BIMBaseObject theElement) {
    bool ret = EvdaRexCorePINVOKE.ModelData_BIMElement_CompareType(ModelData_BIMBaseObject.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
