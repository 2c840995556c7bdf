/*
 * Wraps a native part and adds a type id lookup, downcasting from ModelData_SceneGraphElement,
 * access to its poly representation, and visitor dispatch. Cast and PolyRepresentation both turn a
 * zero native pointer into null and otherwise return a new wrapper that owns its handle.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A scene graph leaf that holds the B-rep and poly representations of one part.
/// </summary>
public class ModelData_Part : ModelData_SceneGraphElement {
  private HandleRef swigCPtr;

  public ModelData_Part(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Part_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(ModelData_Part obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Part(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Static and hiding the base version, so callers get the value of the part-specific native call
  /// only when they name ModelData_Part.
  /// </summary>
  public static new int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_Part_GetTypeId();
    return ret;
  }

  public static new ModelData_Part Cast(ModelData_SceneGraphElement theBase) {
    // A null theBase is sent as a zero handle. A pending native exception is rethrown before the
    // result is looked at, and a zero result yields null rather than a wrapper.
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Part_Cast(ModelData_SceneGraphElement.getCPtr(theBase));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Part(cPtr, true);
  }

  public ModelData_PolyRepresentation PolyRepresentation(ModelData_RepresentationMask theMask) {
    // The mask enum is passed as its int value.
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Part_PolyRepresentation(swigCPtr, (int)theMask);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_PolyRepresentation(cPtr, true);
  }

  public override void Accept(ModelData_Model.ElementVisitor theVisitor) {
    // Overload resolution uses the static type ModelData_Part here, so the visitor's Apply
    // overload that best matches a part is chosen instead of a scene-graph-element one.
    theVisitor.Apply(this);
  }

}

}
