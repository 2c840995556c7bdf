/*
 * Wraps a native BIM element that carries geometry, a transformation, a material and a prototype.
 * Each of these is read through a getter that wraps the native result with ownership, and each
 * except the prototype is changed through a setter that passes the argument's handle. Setters and
 * CompareType rethrow a pending native error, while getters do not check for one. Construction and
 * Dispose follow the other BIM wrappers, each level keeping its own handle to the same native
 * object.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {
public class ModelData_BIMGeometryElement : ModelData_BIMElement {
  private HandleRef swigCPtr;

  public ModelData_BIMGeometryElement(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_BIMGeometryElement_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_BIMGeometryElement obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BIMGeometryElement(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_BIMGeometryElement() : this(EvdaRexCorePINVOKE.new_ModelData_BIMGeometryElement(), true) {
  }

  /// <summary>
  /// Each call builds a fresh ModelData_Model wrapper marked as owning its pointer, so two calls
  /// give two wrappers that must be disposed separately. Transformation and Material do the same.
  /// </summary>
  public ModelData_Model Geometry() {
    ModelData_Model ret = new ModelData_Model(EvdaRexCorePINVOKE.ModelData_BIMGeometryElement_Geometry(swigCPtr), true);
    return ret;
  }

  public void SetGeometry(ModelData_Model theGeometry) {
    EvdaRexCorePINVOKE.ModelData_BIMGeometryElement_SetGeometry(swigCPtr, ModelData_Model.getCPtr(theGeometry));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Transformation Transformation() {
    ModelData_Transformation ret = new ModelData_Transformation(EvdaRexCorePINVOKE.ModelData_BIMGeometryElement_Transformation(swigCPtr), true);
    return ret;
  }

  public void SetTransformation(ModelData_Transformation theTransformation) {
    EvdaRexCorePINVOKE.ModelData_BIMGeometryElement_SetTransformation(swigCPtr, ModelData_Transformation.getCPtr(theTransformation));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_BIMMaterial Material() {
    ModelData_BIMMaterial ret = new ModelData_BIMMaterial(EvdaRexCorePINVOKE.ModelData_BIMGeometryElement_Material(swigCPtr), true);
    return ret;
  }

  public void SetMaterial(ModelData_BIMMaterial theMaterial) {
    EvdaRexCorePINVOKE.ModelData_BIMGeometryElement_SetMaterial(swigCPtr, ModelData_BIMMaterial.getCPtr(theMaterial));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// This always returns a new wrapper and never null. If the native call returns a zero pointer,
  /// the wrapper's own handle is zero, and its Dispose at this level skips the delete.
  /// </summary>
  public ModelData_BIMGeometryElement Prototype() {
    ModelData_BIMGeometryElement ret = new ModelData_BIMGeometryElement(EvdaRexCorePINVOKE.ModelData_BIMGeometryElement_Prototype(swigCPtr), true);
    return ret;
  }

  public static bool CompareType(ModelData_BIMBaseObject theElement) {
    bool ret = EvdaRexCorePINVOKE.ModelData_BIMGeometryElement_CompareType(ModelData_BIMBaseObject.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
