/*
 * Wraps a native collection of textures and a nested iterator over it. Membership queries and
 * edits pass the texture's native pointer to EvdaRexCorePINVOKE and return the native result.
 * Accept hands a ModelData_TextureVisitor's pointer to native code so it can call back into the
 * visitor. To walk the set, build a TextureIterator from it and call HasNext before each Next.
 * Both classes free native memory only when they own it.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_TextureSet : ModelData_BaseObject {
  private HandleRef swigCPtr;

  public ModelData_TextureSet(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_TextureSet_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_TextureSet obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_TextureSet(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// The public parameterless constructor chains here, and the wrapper owns the new native set.
  /// </summary>
  private ModelData_TextureSet(initialized arg0) : this(EvdaRexCorePINVOKE.new_ModelData_TextureSet(initialized.getCPtr(arg0)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public bool IsEmpty() {
    bool ret = EvdaRexCorePINVOKE.ModelData_TextureSet_IsEmpty(swigCPtr);
    return ret;
  }

  public uint NumberOfTextures() {
    uint ret = EvdaRexCorePINVOKE.ModelData_TextureSet_NumberOfTextures(swigCPtr);
    return ret;
  }

  /// <summary>
  /// A null texture is passed as a null pointer; the bool comes straight from the native call, as
  /// in Remove and Contains.
  /// </summary>
  public bool Add(ModelData_Texture theTexture) {
    bool ret = EvdaRexCorePINVOKE.ModelData_TextureSet_Add(swigCPtr, ModelData_Texture.getCPtr(theTexture));
    return ret;
  }

  public bool Remove(ModelData_Texture theTexture) {
    bool ret = EvdaRexCorePINVOKE.ModelData_TextureSet_Remove(swigCPtr, ModelData_Texture.getCPtr(theTexture));
    return ret;
  }

  public bool Contains(ModelData_Texture theTexture) {
    bool ret = EvdaRexCorePINVOKE.ModelData_TextureSet_Contains(swigCPtr, ModelData_Texture.getCPtr(theTexture));
    return ret;
  }

  /// <summary>
  /// The visitor's pointer lets native code call its Apply overrides during this call; an exception
  /// left pending is rethrown once the native call returns.
  /// </summary>
  public void Accept(ModelData_TextureVisitor theVisitor) {
    EvdaRexCorePINVOKE.ModelData_TextureSet_Accept(swigCPtr, ModelData_TextureVisitor.getCPtr(theVisitor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_TextureSet_GetTypeId();
    return ret;
  }

  public ModelData_TextureSet() : this(new initialized()) {
  }

  /// <summary>
  /// Has its own IDisposable and finalizer because it does not derive from ModelData_BaseObject; it
  /// uses the same rule of deleting only what it owns.
  /// </summary>
  public class TextureIterator : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public TextureIterator(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(TextureIterator obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~TextureIterator() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_TextureSet_TextureIterator(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    /// <summary>
    /// The new native iterator is owned by this wrapper.
    /// </summary>
    public TextureIterator(ModelData_TextureSet theSet) : this(EvdaRexCorePINVOKE.new_ModelData_TextureSet_TextureIterator(ModelData_TextureSet.getCPtr(theSet)), true) {
    }

    public bool HasNext() {
      bool ret = EvdaRexCorePINVOKE.ModelData_TextureSet_TextureIterator_HasNext(swigCPtr);
      return ret;
    }

    /// <summary>
    /// Each call wraps the returned pointer in a fresh owning ModelData_Texture, so each result
    /// needs disposing; a zero pointer gives null.
    /// </summary>
    public ModelData_Texture Next() {
      IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_TextureSet_TextureIterator_Next__SWIG_0(swigCPtr);
      ModelData_Texture ret = (cPtr == IntPtr.Zero) ? null : new ModelData_Texture(cPtr, true);
      return ret;
    }

  }

}

}
