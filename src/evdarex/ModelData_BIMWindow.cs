/*
 * Wraps a native window the same way the wall wrapper does, with a partitioning type alongside the
 * subtype. Both enums cross as ints in the order their members are declared. Construction from a
 * prototype and a transformation, and CompareType, check for a pending native exception and
 * rethrow it in managed code.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_BIMWindow : ModelData_BIMConstructionElement {
  private HandleRef swigCPtr;

  public ModelData_BIMWindow(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_BIMWindow_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_BIMWindow obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Ownership is dropped before the native delete, so a second Dispose or a later finalizer does
  /// nothing for the window part, while base.Dispose still runs each time.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BIMWindow(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public enum PartitioningType {
    Undefined,
    DoublePanelHorizontal,
    DoublePanelVertical,
    SinglePanel,
    TriplePanelBottom,
    TriplePanelHorizontal,
    TriplePanelLeft,
    TriplePanelRight,
    TriplePanelTop,
    TriplePanelVertical
  }

  public enum SubType {
    Undefined,
    General,
    Lightdome,
    Skylight
  }

  public ModelData_BIMWindow() : this(EvdaRexCorePINVOKE.new_ModelData_BIMWindow__SWIG_0(), true) {
  }

  public ModelData_BIMWindow(ModelData_BIMWindow thePrototype, ModelData_Transformation theTransformation) : this(EvdaRexCorePINVOKE.new_ModelData_BIMWindow__SWIG_1(ModelData_BIMWindow.getCPtr(thePrototype), ModelData_Transformation.getCPtr(theTransformation)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public PartitioningType GetPartitioningType() {
    // An int from the native side that lies outside the declared members still casts without error
    // and yields an unnamed enum value.
    PartitioningType ret = (PartitioningType)EvdaRexCorePINVOKE.ModelData_BIMWindow_GetPartitioningType(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Members go across by position, so TriplePanelBottom is sent as 4 and TriplePanelVertical as 9.
  /// </summary>
  public void SetPartitioningType(PartitioningType thePartitioningType) {
    EvdaRexCorePINVOKE.ModelData_BIMWindow_SetPartitioningType(swigCPtr, (int)thePartitioningType);
  }

  public SubType GetSubType() {
    SubType ret = (SubType)EvdaRexCorePINVOKE.ModelData_BIMWindow_GetSubType(swigCPtr);
    return ret;
  }

  public void SetSubType(SubType theSubType) {
    EvdaRexCorePINVOKE.ModelData_BIMWindow_SetSubType(swigCPtr, (int)theSubType);
  }

  /// <summary>
  /// A null element is passed as a zero handle rather than being rejected here.
  /// </summary>
  public static bool CompareType(ModelData_BIMBaseObject theElement) {
    bool ret = EvdaRexCorePINVOKE.ModelData_BIMWindow_CompareType(ModelData_BIMBaseObject.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}
}
