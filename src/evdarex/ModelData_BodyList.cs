/*
 * Wraps a native list of bodies that is itself a shape, so a shape can be cast to it. Bodies are
 * appended one at a time or a whole list at once. They are read back with First, or by a uint
 * index through Element or Access.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_BodyList : ModelData_Shape {
  private HandleRef swigCPtr;

  public ModelData_BodyList(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_BodyList_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_BodyList obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BodyList(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// A zero pointer from the native side comes back as null, and any other result is an owning list
  /// wrapper.
  /// </summary>
  static public ModelData_BodyList Cast(ModelData_Shape theShape) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_BodyList_Cast__SWIG_0(ModelData_Shape.getCPtr(theShape));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_BodyList(cPtr, true);
  }

  public void Append(ModelData_Body theChild) {
    EvdaRexCorePINVOKE.ModelData_BodyList_Append__SWIG_0(swigCPtr, ModelData_Body.getCPtr(theChild));
  }

  public void Append(ModelData_BodyList theChildren) {
    EvdaRexCorePINVOKE.ModelData_BodyList_Append__SWIG_1(swigCPtr, ModelData_BodyList.getCPtr(theChildren));
  }

  /// <summary>
  /// The count is a uint, matching the index type of Element and Access.
  /// </summary>
  public uint Size() {
    uint ret = EvdaRexCorePINVOKE.ModelData_BodyList_Size(swigCPtr);
    return ret;
  }

  public ModelData_Body First() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_BodyList_First(swigCPtr);
    // Each lookup wraps the returned pointer in a new owning body, so every call yields a separate
    // wrapper with its own Dispose.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Body(cPtr, true);
  }

  public ModelData_Body Element(uint theIndex) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_BodyList_Element(swigCPtr, theIndex);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Body(cPtr, true);
  }

  public ModelData_Body Access(uint theIndex) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_BodyList_Access(swigCPtr, theIndex);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Body(cPtr, true);
  }

}
}
