/*
 * Root wrapper for native model objects. It holds a handle and an ownership flag, and subclasses
 * such as ModelData_Appearance and ModelData_SceneGraphElement add their own handle to the derived
 * pointer. It exposes type id, name, UUID and equality. UUIDs cross to native code as 16 bytes,
 * reordered between the field-wise little-endian layout of System.Guid.ToByteArray and the order
 * passed to Base_Uuid. Dispose and the finalizer delete the native object at most once, and only
 * when it is owned.
 */
namespace evdarex {
using System;
using System.Runtime.InteropServices;

public class ModelData_BaseObject : IDisposable {
  /// <summary>
  /// This class's view of the native object; subclasses keep a separate handle to the derived
  /// pointer.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True while this wrapper must delete the native object; it is cleared on first disposal so
  /// deletion happens once.
  /// </summary>
  protected bool swigCMemOwn;

  public ModelData_BaseObject(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_BaseObject obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_BaseObject() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Reached from Dispose with true and from the finalizer with false; disposing is not consulted
  /// here, so both paths do the same native cleanup.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BaseObject(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public int TypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_BaseObject_TypeId(swigCPtr);
    return ret;
  }

  public void SetName(Base_UTF16String theName) {
    EvdaRexCorePINVOKE.ModelData_BaseObject_SetName(swigCPtr, Base_UTF16String.getCPtr(theName));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public Base_UTF16String Name() {
    Base_UTF16String ret = new Base_UTF16String(EvdaRexCorePINVOKE.ModelData_BaseObject_Name(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// Reverses bytes 0-3, swaps 4-5 and 6-7, and copies 8-15. For example, Guid
  /// 00112233-4455-6677-8899-aabbccddeeff gives ToByteArray 33 22 11 00 55 44 77 66 88 99..., which
  /// becomes 00 11 22 33 44 55 66 77 88 99... before Base_Uuid is built.
  /// </summary>
  public void SetUuid(System.Guid theUuid) {
    byte[] guid_bytes = theUuid.ToByteArray();
    byte[] tmp_bytes_ = new byte[16];

    /* apply byte order switch: System.GUID.ToByteArray() uses little-endian byte order */
    tmp_bytes_[0] = guid_bytes[3];
    tmp_bytes_[1] = guid_bytes[2];
    tmp_bytes_[2] = guid_bytes[1];
    tmp_bytes_[3] = guid_bytes[0];
    tmp_bytes_[4] = guid_bytes[5];
    tmp_bytes_[5] = guid_bytes[4];
    tmp_bytes_[6] = guid_bytes[7];
    tmp_bytes_[7] = guid_bytes[6];
    for (uint i = 8; i < 16; i++) tmp_bytes_[i] = guid_bytes[i]; /* copy bytes "as is" */

    Base_Uuid uuid = new Base_Uuid(tmp_bytes_);
    EvdaRexCorePINVOKE.ModelData_BaseObject_SetUuid(swigCPtr, Base_Uuid.getCPtr(uuid));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Does the inverse of the SetUuid reordering; a null native UUID skips the swap and returns
  /// Guid.Empty.
  /// </summary>
  public System.Guid Uuid() {
    Base_Uuid uuid = new Base_Uuid(EvdaRexCorePINVOKE.ModelData_BaseObject_Uuid(swigCPtr), true);
    System.Guid retval = System.Guid.Empty;

    if (!uuid.IsNull()) {
      byte[] tmp_bytes_ = new byte[16];

      /* apply byte order switch: System.GUID.ToByteArray() uses little-endian byte order */
      tmp_bytes_[0] = uuid.Value(3);
      tmp_bytes_[1] = uuid.Value(2);
      tmp_bytes_[2] = uuid.Value(1);
      tmp_bytes_[3] = uuid.Value(0);
      tmp_bytes_[4] = uuid.Value(5);
      tmp_bytes_[5] = uuid.Value(4);
      tmp_bytes_[6] = uuid.Value(7);
      tmp_bytes_[7] = uuid.Value(6);
      for (uint i = 8; i < 16; i++) tmp_bytes_[i] = uuid.Value(i); /* copy bytes "as is" */

      retval = new System.Guid(tmp_bytes_);
    }

    return retval;
  }

  /// <summary>
  /// Marked obsolete with error set to false, so existing callers still compile, with a warning.
  /// </summary>
  [System.Obsolete("Deprecated. Use \'object = null\' instead of \'object.Nullify()\'.", false)]
  public void Nullify() {
    EvdaRexCorePINVOKE.ModelData_BaseObject_Nullify(swigCPtr);
  }

  [System.Obsolete("Deprecated. Use \'object != null\' instead of \'object.IsNull()\'.", false)]
  public bool IsNull() {
    bool ret = EvdaRexCorePINVOKE.ModelData_BaseObject_IsNull(swigCPtr);
    return ret;
  }

  /// <summary>
  /// A null argument reaches the native comparison as a zero pointer.
  /// </summary>
  public bool IsEqual(ModelData_BaseObject theObj) {
    bool ret = EvdaRexCorePINVOKE.ModelData_BaseObject_IsEqual(swigCPtr, ModelData_BaseObject.getCPtr(theObj));
    return ret;
  }

  /// <summary>
  /// Same scheme as ModelData_Appearance: a new native hasher per call, with its uint result cast
  /// to int.
  /// </summary>
  public override int GetHashCode() {
    ModelData_BaseObjectHash theHashObj = new ModelData_BaseObjectHash();
    return (int)theHashObj.Apply(this);
  }

  public override bool Equals(object o) {
    if (o == this) return true;
    if (!(o is ModelData_BaseObject)) return false;
    return IsEqual((ModelData_BaseObject)o);
  }

  /// <summary>
  /// Holds its own native object; passing a new instance to a subclass's private constructor picks
  /// the native constructor overload that takes it, as ModelData_Appearance() does.
  /// </summary>
  public class initialized : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public initialized(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_BaseObject.initialized obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~initialized() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {
      lock(this) {
        if (swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_BaseObject_initialized(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    public initialized() : this(EvdaRexCorePINVOKE.new_ModelData_BaseObject_initialized(), true) {
    }
  }
}
}
