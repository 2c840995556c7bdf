/*
 * Wraps a native BIM construction element, adding only its own native handle and a static type
 * test to the geometry-element wrapper it derives from. Dispose deletes the native object when
 * owned, then clears the ownership flag and zeroes its handle before calling base.Dispose. As a
 * result, none of the base BIM wrappers deletes the object a second time.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {
public class ModelData_BIMConstructionElement : ModelData_BIMGeometryElement {
  private HandleRef swigCPtr;

  public ModelData_BIMConstructionElement(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_BIMConstructionElement_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_BIMConstructionElement obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BIMConstructionElement(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_BIMConstructionElement() : this(EvdaRexCorePINVOKE.new_ModelData_BIMConstructionElement(), true) {
  }

  /// <summary>
  /// This is a static check that needs no instance. A null theElement is sent as a zero handle, and
  /// a pending native error is thrown before the result is returned.
  /// </summary>
  public static bool CompareType(ModelData_BIMBaseObject theElement) {
    bool ret = EvdaRexCorePINVOKE.ModelData_BIMConstructionElement_CompareType(ModelData_BIMBaseObject.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
