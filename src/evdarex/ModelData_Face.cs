/*
 * Wraps a native face: a surface bounded by wires or by a parameter rectangle. Four constructors
 * cover the surface alone, the surface with a flag, the surface with a wire, and the surface with
 * UV limits. Append adds further wires and returns the native success flag. Surface, OuterWire and
 * Cast return owning wrappers, or null for a zero native pointer.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Face : ModelData_Shape {
  private HandleRef swigCPtr;

  /// <summary>
  /// The shape base keeps the upcast pointer, while swigCPtr keeps the face-typed one used by the
  /// calls below.
  /// </summary>
  public ModelData_Face(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Face_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Face obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Face(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// theMakeWire is passed to native code as is. Its meaning is decided there.
  /// </summary>
  public ModelData_Face(ModelData_Surface theSurface, bool theMakeWire) : this(EvdaRexCorePINVOKE.new_ModelData_Face__SWIG_0(ModelData_Surface.getCPtr(theSurface), theMakeWire), true) {
  }

  public ModelData_Face(ModelData_Surface theSurface) : this(EvdaRexCorePINVOKE.new_ModelData_Face__SWIG_1(ModelData_Surface.getCPtr(theSurface)), true) {
  }

  /// <summary>
  /// Builds the face from a surface and an explicit boundary wire.
  /// </summary>
  public ModelData_Face(ModelData_Surface theSurface, ModelData_Wire theWire) : this(EvdaRexCorePINVOKE.new_ModelData_Face__SWIG_2(ModelData_Surface.getCPtr(theSurface), ModelData_Wire.getCPtr(theWire)), true) {
  }

  /// <summary>
  /// The four values pass unchecked as the U and V limits on the surface. For example, 0, 1, 0, 2
  /// pass as theUMin 0, theUMax 1, theVMin 0 and theVMax 2.
  /// </summary>
  public ModelData_Face(ModelData_Surface theSurface, double theUMin, double theUMax, double theVMin, double theVMax) : this(EvdaRexCorePINVOKE.new_ModelData_Face__SWIG_3(ModelData_Surface.getCPtr(theSurface), theUMin, theUMax, theVMin, theVMax), true) {
  }

  public bool Append(ModelData_Wire theWire) {
    // Returns the native result without throwing, so a false return is the only failure signal
    // here.
    bool ret = EvdaRexCorePINVOKE.ModelData_Face_Append(swigCPtr, ModelData_Wire.getCPtr(theWire));
    return ret;
  }

  public ModelData_Surface Surface() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Face_Surface(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Surface(cPtr, true);
  }

  public ModelData_Wire OuterWire() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Face_OuterWire(swigCPtr);
    // Null when native code returns no outer wire.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Wire(cPtr, true);
  }

  public static ModelData_Face Cast(ModelData_Shape theShape) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Face_Cast__SWIG_0(ModelData_Shape.getCPtr(theShape));
    // A zero pointer from the native cast gives null. Otherwise the face wrapper owns the result.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Face(cPtr, true);
  }
}
}
