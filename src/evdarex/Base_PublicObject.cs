/*
 * Wraps a native object behind a HandleRef and gives it value equality and hashing through native
 * calls. The wrapper records whether it owns the native memory. Dispose, or the finalizer if
 * Dispose was never called, deletes the native object only when it is owned, then clears the
 * handle so later calls do nothing. Equals and GetHashCode use the native IsEqual and a new
 * Base_PublicObjectHash, so .NET collections compare these wrappers by native equality and not by
 * reference. The nested initialized class follows the same ownership pattern for its own native
 * object.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class Base_PublicObject : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Base_PublicObject(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    // Passing this as the HandleRef wrapper keeps the managed object alive while its pointer is
    // used in a native call.
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(Base_PublicObject obj) {
    // A null wrapper becomes a zero-pointer handle, so native calls get a null pointer and this
    // line throws nothing.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_PublicObject() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    // The lock makes the check and reset one step, and the owner flag is cleared before the
    // delete, so a second Dispose never deletes the same native object again.
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_Base_PublicObject(swigCPtr);
        }
        // The handle is reset even when not owned, so the wrapper stops pointing at memory it
        // never controlled.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  [global::System.Obsolete("Deprecated. Use 'object = null' instead of 'object.Nullify()'.")]
  public void Nullify() {
    EvdaRexCorePINVOKE.Base_PublicObject_Nullify(swigCPtr);
  }

  [global::System.Obsolete("Deprecated. Use 'object != null' instead of 'object.IsNull()'.")]
  public bool IsNull() {
    bool ret = EvdaRexCorePINVOKE.Base_PublicObject_IsNull(swigCPtr);
    return ret;
  }

  public bool IsEqual(Base_PublicObject theObject) {
    bool ret = EvdaRexCorePINVOKE.Base_PublicObject_IsEqual(swigCPtr, Base_PublicObject.getCPtr(theObject));
    return ret;
  }

  public bool IsNotEqual(Base_PublicObject theObject) {
    bool ret = EvdaRexCorePINVOKE.Base_PublicObject_IsNotEqual(swigCPtr, Base_PublicObject.getCPtr(theObject));
    return ret;
  }

  public override int GetHashCode() {
    // Each call allocates and owns a new native hasher, which its finalizer later releases.
    Base_PublicObjectHash hasher = new Base_PublicObjectHash();
    // The uint hash is reinterpreted as int, so 4294967295 becomes -1 in the default unchecked
    // context.
    return (int)hasher.Apply(this);
  }

  public override bool Equals(object o) {
    if (object.ReferenceEquals(o, this)) {
      return true;
    }
    // Null or any non-Base_PublicObject argument fails the type test and gives false without a
    // native call.
    return (o is Base_PublicObject) && IsEqual((Base_PublicObject)o);
  }

  public class initialized : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public initialized(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(Base_PublicObject.initialized obj) {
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
            EvdaRexCorePINVOKE.delete_Base_PublicObject_initialized(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    /// <summary>
    /// Creates a new native object that this wrapper owns and deletes on disposal.
    /// </summary>
    public initialized() : this(EvdaRexCorePINVOKE.new_Base_PublicObject_initialized(), true) {
    }

  }

}

}
