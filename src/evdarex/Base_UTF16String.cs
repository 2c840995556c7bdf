/*
 * Wraps a native UTF-16 string and converts it to and from .NET strings. The constructors make a
 * new owned native string from another wrapper or from a .NET string. Data and ToString read the
 * text back as a .NET string. Equals accepts either another wrapper, compared natively, or a .NET
 * string, compared by text. GetHashCode comes from a new Base_UTF16StringHash on each call.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class Base_UTF16String : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Base_UTF16String(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(Base_UTF16String obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_UTF16String() {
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
          EvdaRexCorePINVOKE.delete_Base_UTF16String(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Makes a separate owned native object from theOther, so disposing one wrapper leaves the other
  /// valid.
  /// </summary>
  public Base_UTF16String(Base_UTF16String theOther) : this(EvdaRexCorePINVOKE.new_Base_UTF16String__SWIG_0(Base_UTF16String.getCPtr(theOther)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The .NET string is marshalled to the native constructor, and any native error is thrown after
  /// construction.
  /// </summary>
  public Base_UTF16String(string theOther) : this(EvdaRexCorePINVOKE.new_Base_UTF16String__SWIG_1(theOther), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public string Data() {
    string ret = EvdaRexCorePINVOKE.Base_UTF16String_Data(swigCPtr);
    return ret;
  }

  public void Clear() {
    // Changes the native string in place while the wrapper keeps the same handle.
    EvdaRexCorePINVOKE.Base_UTF16String_Clear(swigCPtr);
  }

  public bool IsEqual(Base_UTF16String theOther) {
    bool ret = EvdaRexCorePINVOKE.Base_UTF16String_IsEqual(swigCPtr, Base_UTF16String.getCPtr(theOther));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool IsNotEqual(Base_UTF16String theOther) {
    bool ret = EvdaRexCorePINVOKE.Base_UTF16String_IsNotEqual(swigCPtr, Base_UTF16String.getCPtr(theOther));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public uint Length() {
    uint ret = EvdaRexCorePINVOKE.Base_UTF16String_Length(swigCPtr);
    return ret;
  }

  public bool IsEmpty() {
    bool ret = EvdaRexCorePINVOKE.Base_UTF16String_IsEmpty(swigCPtr);
    return ret;
  }

  public override int GetHashCode() {
    Base_UTF16StringHash hasher = new Base_UTF16StringHash();
    // Same uint-to-int reinterpretation as in Base_PublicObject, using a new native hasher for
    // each call.
    return (int)hasher.Apply(this);
  }

  [global::System.Obsolete("Deprecated. Use 'ToString()' method.")]
  public string ToWString() {
    return Data();
  }

  public override string ToString() {
    return Data();
  }

  public override bool Equals(object o) {
    if (object.ReferenceEquals(o, this)) {
      return true;
    }
    if (o is Base_UTF16String) {
      // A wrapper argument is compared by the native IsEqual, so two distinct wrappers with equal
      // text compare equal.
      return IsEqual((Base_UTF16String)o);
    }
    // string.Equals is ordinal and case-sensitive, so "A" does not equal "a". A null argument
    // falls through to false.
    return (o is string) && ToString().Equals((string)o);
  }

}

}
