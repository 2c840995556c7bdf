/*
 * Abstract managed side of a native scene graph visitor derived from
 * ModelData_Model.ElementVisitor; it only manages the native pointer, handing the upcast address
 * to the base and keeping its own for deletion.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A scene graph visitor that wraps another visitor and forwards to it.
/// </summary>
public abstract class ModelData_SceneGraphElementVisitorDecorator : ModelData_Model.ElementVisitor {
  private HandleRef swigCPtr;

  public ModelData_SceneGraphElementVisitorDecorator(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_SceneGraphElementVisitorDecorator_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_SceneGraphElementVisitorDecorator obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The shared flag is cleared before base.Dispose runs in the same lock, so the base sees the
  /// visitor as no longer owned.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_SceneGraphElementVisitorDecorator(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
