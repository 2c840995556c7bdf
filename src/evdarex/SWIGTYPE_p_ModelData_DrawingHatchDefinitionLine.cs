namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Opaque pointer to a native hatch definition line, a type the wrappers pass through without
/// exposing its members. It never owns or frees the native object.
/// </summary>
public class SWIGTYPE_p_ModelData_DrawingHatchDefinitionLine {
  private HandleRef swigCPtr;

  internal SWIGTYPE_p_ModelData_DrawingHatchDefinitionLine(IntPtr cPtr, bool futureUse) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  protected SWIGTYPE_p_ModelData_DrawingHatchDefinitionLine() {
    swigCPtr = new HandleRef(null, IntPtr.Zero);
  }

  internal static HandleRef getCPtr(SWIGTYPE_p_ModelData_DrawingHatchDefinitionLine obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }
}

}
