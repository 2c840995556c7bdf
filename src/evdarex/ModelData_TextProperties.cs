/*
 * Wraps native text properties, holding justification, rotation and font size, each with a setter
 * and getter that pass straight through to native code. Justification crosses the boundary as an
 * int taken from the position of the JustificationType member. GetTypeId is static and returns the
 * native type identifier. Dispose frees this class's pointer and then defers to the base object.
 */
namespace evdarex {
using System;
using System.Runtime.InteropServices;

public class ModelData_TextProperties : evdarex.ModelData_BaseObject {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base object gets the upcast pointer, and this field keeps the text-properties pointer.
  /// </summary>
  public ModelData_TextProperties(global::System.IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_TextProperties_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_TextProperties obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      // Clears ownership before the delete and zeroes the handle afterwards, so repeated or
      // concurrent disposal frees the native object once.
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_TextProperties(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Creates native text properties with native defaults and owns them.
  /// </summary>
  public ModelData_TextProperties() : this(EvdaRexCorePINVOKE.new_ModelData_TextProperties(), true) {
  }

  public void SetJustification(evdarex.ModelData_TextProperties.JustificationType theTextAligment) {
    // The enum goes over as its int value. For example, MiddleCenter is sent as 4 and BottomRight
    // as 8.
    EvdaRexCorePINVOKE.ModelData_TextProperties_SetJustification(swigCPtr, (int)theTextAligment);
  }

  public evdarex.ModelData_TextProperties.JustificationType Justification() {
    // The native int is cast back to the enum. A value outside 0 to 8 would give an unnamed enum
    // value rather than an error.
    evdarex.ModelData_TextProperties.JustificationType ret = (evdarex.ModelData_TextProperties.JustificationType)EvdaRexCorePINVOKE.ModelData_TextProperties_Justification(swigCPtr);
    return ret;
  }

  public void SetRotation(float theRotation) {
    // The float is passed unchanged, and no unit or range is checked here.
    EvdaRexCorePINVOKE.ModelData_TextProperties_SetRotation(swigCPtr, theRotation);
  }

  public float Rotation() {
    float ret = EvdaRexCorePINVOKE.ModelData_TextProperties_Rotation(swigCPtr);
    return ret;
  }

  public void SetFontSize(float theFontSize) {
    EvdaRexCorePINVOKE.ModelData_TextProperties_SetFontSize(swigCPtr, theFontSize);
  }

  public float FontSize() {
    float ret = EvdaRexCorePINVOKE.ModelData_TextProperties_FontSize(swigCPtr);
    return ret;
  }

  public static int GetTypeId() {
    // Static, so it needs no instance and returns the native type identifier.
    int ret = EvdaRexCorePINVOKE.ModelData_TextProperties_GetTypeId();
    return ret;
  }

  /// <summary>
  /// The values are implicit, 0 to 8 in declaration order, row by row from top to bottom and left
  /// to right. Reordering the members changes the ints sent to native code.
  /// </summary>
  public enum JustificationType {
    TopLeft,
    TopCenter,
    TopRight,
    MiddleLeft,
    MiddleCenter,
    MiddleRight,
    BottomLeft,
    BottomCenter,
    BottomRight
  }

}

}
