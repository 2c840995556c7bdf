/*
 * Keeps a ModelData_Material inside a native object derived from ModelData_BaseObject, and holds
 * two handles. The base class receives the upcast pointer, while swigCPtr keeps the derived
 * pointer that this class's own native calls use. Value and SetValue move materials out and in,
 * and GetTypeId exposes the native type id. Equality goes through native IsEqual, and hashing goes
 * through ModelData_MaterialObjectHash.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>Storage class for material values.</summary>
public class ModelData_MaterialObject : ModelData_BaseObject {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base wrapper is given the pointer to the base part of the native object, whose address may
  /// differ from the derived pointer stored here.
  /// </summary>
  public ModelData_MaterialObject(global::System.IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_MaterialObject_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_MaterialObject obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Deletes through the derived destructor call first and clears the inherited ownership flag, so
  /// base.Dispose then runs with the flag already false. Both steps run under the same lock.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_MaterialObject(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// The public parameterless constructor passes a fresh initialized tag to this private one, which
  /// selects the native default construction.
  /// </summary>
  private ModelData_MaterialObject(ModelData_BaseObject.initialized arg0) : this(EvdaRexCorePINVOKE.new_ModelData_MaterialObject__SWIG_0(ModelData_BaseObject.initialized.getCPtr(arg0)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_MaterialObject(ModelData_Material theValue) : this(EvdaRexCorePINVOKE.new_ModelData_MaterialObject__SWIG_1(ModelData_Material.getCPtr(theValue)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Material Value() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_MaterialObject_Value__SWIG_0(swigCPtr);
    // The returned material wrapper takes ownership of the pointer it receives.
    return new ModelData_Material(cPtr, true);
  }

  public static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_MaterialObject_GetTypeId();
    return ret;
  }

  public ModelData_MaterialObject() : this(new ModelData_BaseObject.initialized()) {
  }

  public bool IsEqual(ModelData_MaterialObject theObj) {
    bool ret = EvdaRexCorePINVOKE.ModelData_MaterialObject_IsEqual(swigCPtr, ModelData_MaterialObject.getCPtr(theObj));
    return ret;
  }

  public override int GetHashCode() {
    ModelData_MaterialObjectHash hash = new ModelData_MaterialObjectHash();
    return (int)hash.Apply(this);
  }

  public override bool Equals(object o) {
    if (o == this) {
      return true;
    }
    if (o is ModelData_MaterialObject) {
      return IsEqual((ModelData_MaterialObject)o);
    }
    return false;
  }

  public void SetValue(ModelData_Material theMaterial) {
    EvdaRexCorePINVOKE.ModelData_MaterialObject_SetValue(swigCPtr, ModelData_Material.getCPtr(theMaterial));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

}

}
