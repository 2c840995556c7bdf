/*
 * Wraps a native appearance that carries a generic color, a material, line properties and
 * textures; each managed overload forwards its argument by native handle. Most getters wrap a
 * returned pointer in a new owning wrapper, or return null for a zero pointer. Equality and
 * hashing are delegated to native IsEqual and ModelData_AppearanceHash, so Equals and GetHashCode
 * stay consistent only as far as the native hash matches native equality. The parameterless
 * constructor goes through the private constructor that takes a new initialized object.
 */
namespace evdarex {
using System;
using System.Runtime.InteropServices;

public class ModelData_Appearance : ModelData_BaseObject {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base receives the upcast pointer; this class keeps the derived pointer for the
  /// appearance-specific calls below.
  /// </summary>
  public ModelData_Appearance(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Appearance_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Appearance obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Releases this level's native object at most once, then the base releases its own handle; both
  /// steps run under the same lock.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Appearance(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Reached only through the public parameterless constructor, which hands in a freshly created
  /// initialized object; the wrapper takes ownership of the resulting native appearance.
  /// </summary>
  private ModelData_Appearance(ModelData_BaseObject.initialized arg0) : this(EvdaRexCorePINVOKE.new_ModelData_Appearance__SWIG_0(ModelData_BaseObject.initialized.getCPtr(arg0)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Appearance(ModelData_Color theGenericColor) : this(EvdaRexCorePINVOKE.new_ModelData_Appearance__SWIG_1(ModelData_Color.getCPtr(theGenericColor)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Unlike the ModelData_Color overload, no pending-exception check follows this call.
  /// </summary>
  public ModelData_Appearance(ModelData_ColorObject theGenericColor) : this(EvdaRexCorePINVOKE.new_ModelData_Appearance__SWIG_2(ModelData_ColorObject.getCPtr(theGenericColor)), true) {
  }

  public ModelData_Appearance(ModelData_Material theMaterial) : this(EvdaRexCorePINVOKE.new_ModelData_Appearance__SWIG_3(ModelData_Material.getCPtr(theMaterial)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Appearance(ModelData_MaterialObject theMaterial) : this(EvdaRexCorePINVOKE.new_ModelData_Appearance__SWIG_4(ModelData_MaterialObject.getCPtr(theMaterial)), true) {
  }

  public void Set(ModelData_Color theGenericColor) {
    EvdaRexCorePINVOKE.ModelData_Appearance_Set__SWIG_0(swigCPtr, ModelData_Color.getCPtr(theGenericColor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Set(ModelData_ColorObject theGenericColor) {
    EvdaRexCorePINVOKE.ModelData_Appearance_Set__SWIG_1(swigCPtr, ModelData_ColorObject.getCPtr(theGenericColor));
  }

  /// <summary>
  /// Each call builds a new owning wrapper around the returned pointer; null means the native side
  /// returned a zero pointer.
  /// </summary>
  public evdarex.ModelData_ColorObject GenericColor() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Appearance_GenericColor(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new evdarex.ModelData_ColorObject(cPtr, true);
  }

  public void Set(ModelData_Material theMaterial) {
    EvdaRexCorePINVOKE.ModelData_Appearance_Set__SWIG_2(swigCPtr, ModelData_Material.getCPtr(theMaterial));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Set(ModelData_MaterialObject theMaterial) {
    EvdaRexCorePINVOKE.ModelData_Appearance_Set__SWIG_3(swigCPtr, ModelData_MaterialObject.getCPtr(theMaterial));
  }

  public evdarex.ModelData_MaterialObject Material() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Appearance_Material(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new evdarex.ModelData_MaterialObject(cPtr, true);
  }

  /// <summary>
  /// theColor goes in by handle so the native call can write into it; the bool is the native
  /// result, and a pending native exception is thrown instead.
  /// </summary>
  public bool ToColor(ModelData_Color theColor) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Appearance_ToColor(swigCPtr, ModelData_Color.getCPtr(theColor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool ToMaterial(ModelData_Material theMaterial) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Appearance_ToMaterial(swigCPtr, ModelData_Material.getCPtr(theMaterial));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool HasLineProperties() {
    bool ret = EvdaRexCorePINVOKE.ModelData_Appearance_HasLineProperties(swigCPtr);
    return ret;
  }

  public void Set(ModelData_LineProperties theValue) {
    EvdaRexCorePINVOKE.ModelData_Appearance_Set__SWIG_4(swigCPtr, ModelData_LineProperties.getCPtr(theValue));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Unlike the other getters, this wraps the pointer even when it is zero, so the result is never
  /// null.
  /// </summary>
  public ModelData_LineProperties LineProperties() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Appearance_LineProperties(swigCPtr);
    ModelData_LineProperties ret = new ModelData_LineProperties(cPtr, true);
    return ret;
  }

  public void SetTextureSet(ModelData_TextureSet theTextureSet) {
    EvdaRexCorePINVOKE.ModelData_Appearance_SetTextureSet(swigCPtr, ModelData_TextureSet.getCPtr(theTextureSet));
  }

  /// <summary>
  /// Adds a texture by handle; TextureSet() reads back whatever set the native object then holds.
  /// </summary>
  public void Add(ModelData_Texture theTexture) {
    EvdaRexCorePINVOKE.ModelData_Appearance_Add(swigCPtr, ModelData_Texture.getCPtr(theTexture));
  }

  public evdarex.ModelData_TextureSet TextureSet() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Appearance_TextureSet(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new evdarex.ModelData_TextureSet(cPtr, true);
  }

  /// <summary>
  /// Both copy-and-merge calls act on this object through its handle and return nothing; a null
  /// theOther becomes a zero pointer via getCPtr.
  /// </summary>
  public void CopyAndOverrideWith(ModelData_Appearance theOther) {
    EvdaRexCorePINVOKE.ModelData_Appearance_CopyAndOverrideWith(swigCPtr, ModelData_Appearance.getCPtr(theOther));
  }

  public void CopyAndCombineWith(ModelData_Appearance theOther) {
    EvdaRexCorePINVOKE.ModelData_Appearance_CopyAndCombineWith(swigCPtr, ModelData_Appearance.getCPtr(theOther));
  }

  /// <summary>
  /// Static per-type identifier, comparable with the instance TypeId() inherited from
  /// ModelData_BaseObject.
  /// </summary>
  public static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_Appearance_GetTypeId();
    return ret;
  }

  public ModelData_Appearance() : this(new ModelData_BaseObject.initialized()) {
  }

  public bool IsEqual(ModelData_Appearance theObj) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Appearance_IsEqual(swigCPtr, ModelData_Appearance.getCPtr(theObj));
    return ret;
  }

  /// <summary>
  /// Creates a native hasher on each call and casts its uint result to int; in the default
  /// unchecked context, values above int.MaxValue wrap to negatives, for example 3000000000 becomes
  /// -1294967296.
  /// </summary>
  public override int GetHashCode() {
    ModelData_AppearanceHash theHashObj = new ModelData_AppearanceHash();
    return (int)theHashObj.Apply(this);
  }

  /// <summary>
  /// Checks reference identity first, then the type, then native IsEqual; a null argument fails the
  /// type test and returns false.
  /// </summary>
  public override bool Equals(object o) {
    if (o == this) return true;
    if (!(o is ModelData_Appearance)) return false;
    return IsEqual((ModelData_Appearance)o);
  }
}
}
