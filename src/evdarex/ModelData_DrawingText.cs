/*
 * Wraps a native text element of a drawing, exposing its string, origin point, font size and text
 * properties through EvdaRexCorePINVOKE. Setters pass the argument's native pointer and then
 * rethrow any exception the native side left pending. The Text, TextOrigin and TextProperties
 * getters wrap each returned pointer in a new managed object marked as its owner. Disposal follows
 * the same ownership flag as the base element: only an owning wrapper deletes the native text.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_DrawingText : ModelData_DrawingElement {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base class receives the upcast pointer, while swigCPtr keeps the text-typed pointer used
  /// by every call in this class.
  /// </summary>
  public ModelData_DrawingText(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingText_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_DrawingText obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_DrawingText(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Allocates a new native text element owned by this wrapper.
  /// </summary>
  public ModelData_DrawingText() : this(EvdaRexCorePINVOKE.new_ModelData_DrawingText(), true) {
  }

  public void SetText(Base_UTF16String theText) {
    EvdaRexCorePINVOKE.ModelData_DrawingText_SetText(swigCPtr, Base_UTF16String.getCPtr(theText));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public Base_UTF16String Text() {
    IntPtr ret = EvdaRexCorePINVOKE.ModelData_DrawingText_Text(swigCPtr);
    // Each call creates a separate owning Base_UTF16String, so disposing it deletes only that
    // returned native string.
    return new Base_UTF16String(ret, true);
  }

  public void SetTextOrigin(ModelData_Point2d theTextOrigin) {
    EvdaRexCorePINVOKE.ModelData_DrawingText_SetTextOrigin(swigCPtr, ModelData_Point2d.getCPtr(theTextOrigin));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Point2d TextOrigin() {
    IntPtr ret = EvdaRexCorePINVOKE.ModelData_DrawingText_TextOrigin(swigCPtr);
    // The returned point is owned by the new wrapper, just as with Text.
    return new ModelData_Point2d(ret, true);
  }

  public void SetFontSize(float theFontSize) {
    // The float goes straight to native code, with no range check on the managed side.
    EvdaRexCorePINVOKE.ModelData_DrawingText_SetFontSize(swigCPtr, theFontSize);
  }

  public float FontSize() {
    float ret = EvdaRexCorePINVOKE.ModelData_DrawingText_FontSize(swigCPtr);
    return ret;
  }

  public void SetTextProperties(ModelData_TextProperties theTextProperties) {
    EvdaRexCorePINVOKE.ModelData_DrawingText_SetTextProperties(swigCPtr, ModelData_TextProperties.getCPtr(theTextProperties));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_TextProperties TextProperties() {
    // Wrapped as owner, so the caller disposes the returned properties object independently of
    // this text.
    ModelData_TextProperties ret = new ModelData_TextProperties(EvdaRexCorePINVOKE.ModelData_DrawingText_TextProperties(swigCPtr), true);
    return ret;
  }

  public static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_DrawingText_GetTypeId();
    return ret;
  }
}
}
