/*
 * Wraps a native texture-parameters object so C# code can read and set mipmap generation,
 * magnification and minification filters, per-axis wrap modes, blend and mapping modes, rotation,
 * scale and translation. Each accessor passes the held native pointer to a matching
 * EvdaRexCorePINVOKE entry point, so the values live on the native side and this class keeps only
 * the pointer. Enum values cross the boundary as ints. Dispose frees the native object and then
 * chains to ModelData_BaseObject.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_TextureParameters : ModelData_BaseObject {
  /// <summary>
  /// Pointer used for this class's own native calls; the base class receives the upcast pointer
  /// instead. HandleRef keeps this wrapper reachable until each native call returns.
  /// </summary>
  private HandleRef swigCPtr;

  /// <summary>
  /// cMemoryOwn decides whether Dispose deletes the native object. The base gets the pointer after
  /// the upcast call, while the unconverted pointer is kept here.
  /// </summary>
  public ModelData_TextureParameters(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_TextureParameters_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_TextureParameters obj) {
    // A null wrapper yields a zero handle, so a null argument reaches native code as a null
    // pointer.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Deletes only an owned object, clearing the flag first so a repeat call deletes nothing; the
  /// handle is zeroed either way before the base releases its state under the same lock.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_TextureParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Reached through the public parameterless constructor; the wrapper owns the new native object,
  /// and any exception recorded by the native call is rethrown here.
  /// </summary>
  private ModelData_TextureParameters(initialized arg0) : this(EvdaRexCorePINVOKE.new_ModelData_TextureParameters(initialized.getCPtr(arg0)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetGenerateMipmaps(bool theEnabled) {
    EvdaRexCorePINVOKE.ModelData_TextureParameters_SetGenerateMipmaps(swigCPtr, theEnabled);
  }

  public bool GenerateMipmaps() {
    bool ret = EvdaRexCorePINVOKE.ModelData_TextureParameters_GenerateMipmaps(swigCPtr);
    return ret;
  }

  public void SetMagnificationFilter(ModelData_TextureMagnificationFilter theFilter) {
    EvdaRexCorePINVOKE.ModelData_TextureParameters_SetMagnificationFilter(swigCPtr, (int)theFilter);
  }

  public ModelData_TextureMagnificationFilter MagnificationFilter() {
    // The int from native code is cast without a range check, so a value with no named member
    // comes back as an unnamed enum value.
    ModelData_TextureMagnificationFilter ret = (ModelData_TextureMagnificationFilter)EvdaRexCorePINVOKE.ModelData_TextureParameters_MagnificationFilter(swigCPtr);
    return ret;
  }

  public void SetMinificationFilter(ModelData_TextureMinificationFilter theFilter) {
    EvdaRexCorePINVOKE.ModelData_TextureParameters_SetMinificationFilter(swigCPtr, (int)theFilter);
  }

  public ModelData_TextureMinificationFilter MinificationFilter() {
    ModelData_TextureMinificationFilter ret = (ModelData_TextureMinificationFilter)EvdaRexCorePINVOKE.ModelData_TextureParameters_MinificationFilter(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Both axes are set in one call but read back separately; SetScale and SetTranslation follow the
  /// same pattern.
  /// </summary>
  public void SetWrapMode(ModelData_TextureWrapMode theModeU, ModelData_TextureWrapMode theModeV) {
    EvdaRexCorePINVOKE.ModelData_TextureParameters_SetWrapMode(swigCPtr, (int)theModeU, (int)theModeV);
  }

  public ModelData_TextureWrapMode WrapModeU() {
    ModelData_TextureWrapMode ret = (ModelData_TextureWrapMode)EvdaRexCorePINVOKE.ModelData_TextureParameters_WrapModeU(swigCPtr);
    return ret;
  }

  public ModelData_TextureWrapMode WrapModeV() {
    ModelData_TextureWrapMode ret = (ModelData_TextureWrapMode)EvdaRexCorePINVOKE.ModelData_TextureParameters_WrapModeV(swigCPtr);
    return ret;
  }

  public void SetBlendMode(ModelData_TextureBlendMode theMode) {
    EvdaRexCorePINVOKE.ModelData_TextureParameters_SetBlendMode(swigCPtr, (int)theMode);
  }

  public ModelData_TextureBlendMode BlendMode() {
    ModelData_TextureBlendMode ret = (ModelData_TextureBlendMode)EvdaRexCorePINVOKE.ModelData_TextureParameters_BlendMode(swigCPtr);
    return ret;
  }

  public void SetMappingMode(ModelData_TextureMappingMode theMode) {
    EvdaRexCorePINVOKE.ModelData_TextureParameters_SetMappingMode(swigCPtr, (int)theMode);
  }

  public ModelData_TextureMappingMode MappingMode() {
    ModelData_TextureMappingMode ret = (ModelData_TextureMappingMode)EvdaRexCorePINVOKE.ModelData_TextureParameters_MappingMode(swigCPtr);
    return ret;
  }

  public void SetRotation(float theAngle) {
    EvdaRexCorePINVOKE.ModelData_TextureParameters_SetRotation(swigCPtr, theAngle);
  }

  public float Rotation() {
    float ret = EvdaRexCorePINVOKE.ModelData_TextureParameters_Rotation(swigCPtr);
    return ret;
  }

  public void SetScale(double theScaleU, double theScaleV) {
    EvdaRexCorePINVOKE.ModelData_TextureParameters_SetScale(swigCPtr, theScaleU, theScaleV);
  }

  public double ScaleU() {
    double ret = EvdaRexCorePINVOKE.ModelData_TextureParameters_ScaleU(swigCPtr);
    return ret;
  }

  public double ScaleV() {
    double ret = EvdaRexCorePINVOKE.ModelData_TextureParameters_ScaleV(swigCPtr);
    return ret;
  }

  public void SetTranslation(double theTranslationU, double theTranslationV) {
    EvdaRexCorePINVOKE.ModelData_TextureParameters_SetTranslation(swigCPtr, theTranslationU, theTranslationV);
  }

  public double TranslationU() {
    double ret = EvdaRexCorePINVOKE.ModelData_TextureParameters_TranslationU(swigCPtr);
    return ret;
  }

  public double TranslationV() {
    double ret = EvdaRexCorePINVOKE.ModelData_TextureParameters_TranslationV(swigCPtr);
    return ret;
  }

  public static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_TextureParameters_GetTypeId();
    return ret;
  }

  public ModelData_TextureParameters() : this(new initialized()) {
  }

}

}
