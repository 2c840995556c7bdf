/*
 * Wraps a native material made of ambient, diffuse, specular and emission colors plus a shininess
 * value. Every getter, setter and comparison is forwarded through EvdaRexCorePINVOKE using the
 * native handle in swigCPtr. A wrapper either adopts an existing native pointer or asks the native
 * side to create a new material, and disposal or finalization deletes that material only when the
 * wrapper owns it. Equality is decided by native IsEqual, and hashing goes through a
 * ModelData_MaterialHash.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Material : IDisposable {
  /// <summary>
  /// HandleRef pairs the native pointer with this wrapper, so the wrapper cannot be collected while
  /// a native call that uses it is running; after disposal it holds a zero handle.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper must delete the native material; it is cleared before deletion so the
  /// delete happens at most once.
  /// </summary>
  protected bool swigCMemOwn;

  public ModelData_Material(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Material obj) {
    // A null wrapper maps to a zero handle, so the native call receives a null pointer instead of
    // .NET throwing.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Material() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    global::System.GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The lock serializes concurrent Dispose calls. Clearing the flag before deleting and then
  /// zeroing the handle make any later call a no-op. A wrapper that does not own the material only
  /// drops its handle.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Material(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_Material() : this(EvdaRexCorePINVOKE.new_ModelData_Material__SWIG_0(), true) {
  }

  public ModelData_Material(ModelData_Color theAmbientColor, ModelData_Color theDiffuseColor, ModelData_Color theSpecularColor, ModelData_Color theEmissionColor, float theShininess) : this(EvdaRexCorePINVOKE.new_ModelData_Material__SWIG_1(ModelData_Color.getCPtr(theAmbientColor), ModelData_Color.getCPtr(theDiffuseColor), ModelData_Color.getCPtr(theSpecularColor), ModelData_Color.getCPtr(theEmissionColor), theShininess), true) {
    // Errors raised in the native constructor are stored as pending; this rethrows such an error
    // as a .NET exception before the wrapper is used.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Material(ModelData_Color theDiffuseColor) : this(EvdaRexCorePINVOKE.new_ModelData_Material__SWIG_2(ModelData_Color.getCPtr(theDiffuseColor)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Color AmbientColor() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Material_AmbientColor(swigCPtr);
    // The returned color wrapper owns the pointer it receives, so disposing or finalizing it
    // deletes that native color.
    return new ModelData_Color(cPtr, true);
  }

  public ModelData_Color DiffuseColor() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Material_DiffuseColor(swigCPtr);
    return new ModelData_Color(cPtr, true);
  }

  public ModelData_Color SpecularColor() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Material_SpecularColor(swigCPtr);
    return new ModelData_Color(cPtr, true);
  }

  public ModelData_Color EmissionColor() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Material_EmissionColor(swigCPtr);
    return new ModelData_Color(cPtr, true);
  }

  public float Shininess() {
    float ret = EvdaRexCorePINVOKE.ModelData_Material_Shininess(swigCPtr);
    return ret;
  }

  public bool IsEqual(ModelData_Material theObj) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Material_IsEqual(swigCPtr, ModelData_Material.getCPtr(theObj));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public override int GetHashCode() {
    ModelData_MaterialHash hash = new ModelData_MaterialHash();
    // Apply returns a uint, and in the default unchecked context the cast wraps values above
    // int.MaxValue to negative numbers, e.g. 4294967295 becomes -1.
    return (int)hash.Apply(this);
  }

  public override bool Equals(object o) {
    // The same reference is equal without any native call, while the `is` test fails for null and
    // for other types, so those return false.
    if (o == this) {
      return true;
    }
    if (o is ModelData_Material) {
      return IsEqual((ModelData_Material)o);
    }
    return false;
  }

  public void SetAmbientColor(ModelData_Color theAmbientColor) {
    EvdaRexCorePINVOKE.ModelData_Material_SetAmbientColor(swigCPtr, ModelData_Color.getCPtr(theAmbientColor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetDiffuseColor(ModelData_Color theDiffuseColor) {
    EvdaRexCorePINVOKE.ModelData_Material_SetDiffuseColor(swigCPtr, ModelData_Color.getCPtr(theDiffuseColor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetSpecularColor(ModelData_Color theSpecularColor) {
    EvdaRexCorePINVOKE.ModelData_Material_SetSpecularColor(swigCPtr, ModelData_Color.getCPtr(theSpecularColor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetEmissionColor(ModelData_Color theEmissionColor) {
    EvdaRexCorePINVOKE.ModelData_Material_SetEmissionColor(swigCPtr, ModelData_Color.getCPtr(theEmissionColor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetShininess(float theShininess) {
    EvdaRexCorePINVOKE.ModelData_Material_SetShininess(swigCPtr, theShininess);
  }

}

}
