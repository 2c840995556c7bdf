/*
 * Wraps a native drawing layer with add, remove and membership calls for drawing elements, a
 * visibility flag and an optional appearance, forwarding every call through EvdaRexCorePINVOKE. A
 * layer can be made empty, from an initialized marker or from a UTF-16 name. Add, Remove, Contains
 * and Accept pass objects by native handle and rethrow any native error the call recorded; the
 * visibility and appearance calls do not check. Disposal deletes the native layer only when this
 * wrapper owns it.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_DrawingLayer : ModelData_BaseObject {
  private HandleRef swigCPtr;

  public ModelData_DrawingLayer(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingLayer_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_DrawingLayer obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The ownership flag is cleared before the native delete and the handle zeroed, all under the
  /// lock, so a second call does nothing.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_DrawingLayer(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_DrawingLayer() : this(EvdaRexCorePINVOKE.new_ModelData_DrawingLayer__SWIG_0(), true) {
  }

  /// <summary>
  /// After the native constructor returns, any native error it recorded is thrown, so the
  /// constructor fails instead of handing back a layer.
  /// </summary>
  public ModelData_DrawingLayer(ModelData_BaseObject.initialized arg0) : this(EvdaRexCorePINVOKE.new_ModelData_DrawingLayer__SWIG_1(ModelData_BaseObject.initialized.getCPtr(arg0)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The name is handed over as the native pointer of the Base_UTF16String; a null name becomes a
  /// null pointer.
  /// </summary>
  public ModelData_DrawingLayer(Base_UTF16String theName) : this(EvdaRexCorePINVOKE.new_ModelData_DrawingLayer__SWIG_2(Base_UTF16String.getCPtr(theName)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_DrawingLayer_GetTypeId();
    return ret;
  }

  public bool IsVisible() {
    bool ret = EvdaRexCorePINVOKE.ModelData_DrawingLayer_IsVisible(swigCPtr);
    return ret;
  }

  public void SetIsVisible(bool theIsVisible) {
    EvdaRexCorePINVOKE.ModelData_DrawingLayer_SetIsVisible(swigCPtr, theIsVisible);
  }

  public void SetAppearance(ModelData_Appearance theAppearance) {
    EvdaRexCorePINVOKE.ModelData_DrawingLayer_SetAppearance(swigCPtr, ModelData_Appearance.getCPtr(theAppearance));
  }

  /// <summary>
  /// A zero pointer from native code yields null; otherwise the caller gets a wrapper flagged as
  /// owning the returned native appearance.
  /// </summary>
  public ModelData_Appearance Appearance() {
    IntPtr ret = EvdaRexCorePINVOKE.ModelData_DrawingLayer_Appearance(swigCPtr);
    return (ret == IntPtr.Zero) ? null : new ModelData_Appearance(ret, true);
  }

  /// <summary>
  /// The element goes over by its native handle; a native error recorded during the call is thrown
  /// after it returns.
  /// </summary>
  public void Add(ModelData_DrawingElement theElement) {
    EvdaRexCorePINVOKE.ModelData_DrawingLayer_Add(swigCPtr, ModelData_DrawingElement.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Returns the native result as is; Remove and Contains rethrow native errors the same way as
  /// Add.
  /// </summary>
  public bool Remove(ModelData_DrawingElement theElement) {
    bool ret = EvdaRexCorePINVOKE.ModelData_DrawingLayer_Remove(swigCPtr, ModelData_DrawingElement.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool Contains(ModelData_DrawingElement theElement) {
    bool ret = EvdaRexCorePINVOKE.ModelData_DrawingLayer_Contains(swigCPtr, ModelData_DrawingElement.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The native layer receives the visitor's handle; native errors recorded during the call are
  /// rethrown.
  /// </summary>
  public void Accept(ModelData_DrawingElementVisitor theVisitor) {
    EvdaRexCorePINVOKE.ModelData_DrawingLayer_Accept(swigCPtr, ModelData_DrawingElementVisitor.getCPtr(theVisitor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

}

}
