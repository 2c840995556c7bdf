/*
 * Adapts native hashing of Base_PublicObject to IEqualityComparer, so these objects can key .NET
 * dictionaries and sets. Apply asks the owned native hasher for a uint, GetHashCode reinterprets
 * it as int, and Equals settles identity and null cases in managed code before falling back to
 * native IsEqual. Disposal follows the same owner-flag pattern as the other wrappers.
 */
namespace evdarex {

using global::System;
using global::System.Runtime.InteropServices;
using global::System.Collections.Generic;

public class Base_PublicObjectHash : global::System.Collections.Generic.IEqualityComparer<Base_PublicObject> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Base_PublicObjectHash(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(Base_PublicObjectHash obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_PublicObjectHash() {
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
          EvdaRexCorePINVOKE.delete_Base_PublicObjectHash(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public uint Apply(Base_PublicObject theObject) {
    // A null object is passed as a zero pointer, not rejected here.
    uint ret = EvdaRexCorePINVOKE.Base_PublicObjectHash_Apply(swigCPtr, Base_PublicObject.getCPtr(theObject));
    return ret;
  }

  public bool Equals(Base_PublicObject theObject1, Base_PublicObject theObject2) {
    // Two nulls are reference-equal and give true, while one null gives false on the next line
    // without calling IsEqual on a null reference.
    if (object.ReferenceEquals(theObject1, theObject2)) {
      return true;
    }
    return (theObject1 != null) && (theObject2 != null) && theObject1.IsEqual(theObject2);
  }

  public int GetHashCode(Base_PublicObject theObject) {
    uint retValue = Apply(theObject);
    // Values above int.MaxValue wrap to negative numbers, e.g. 2147483648 becomes -2147483648.
    return (int)retValue;
  }

  public Base_PublicObjectHash() : this(EvdaRexCorePINVOKE.new_Base_PublicObjectHash(), true) {
  }

}

}
