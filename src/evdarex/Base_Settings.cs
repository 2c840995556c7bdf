/*
 * Wraps a native settings store keyed by Id, with typed setters and getters for int, double, bool
 * and string values. Each getter sends a caller-supplied default together with the id, and returns
 * whatever the native side gives back. The constructor is internal, so code outside the assembly
 * gets an instance only through Default(), which returns null when the native side gives a zero
 * pointer. Every setter and getter checks the pending-exception slot after its native call and
 * rethrows any recorded error.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class Base_Settings : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// Private, unlike the protected owner flag in the other wrappers, so subclasses cannot change
  /// ownership.
  /// </summary>
  private bool swigCMemOwnBase;

  internal Base_Settings(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwnBase = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(Base_Settings obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_Settings() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnBase) {
          swigCMemOwnBase = false;
          EvdaRexCorePINVOKE.delete_Base_Settings(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public static Base_Settings Default() {
    IntPtr cPtr = EvdaRexCorePINVOKE.Base_Settings_Default();
    // A zero pointer yields null, so callers must test the result. Each call makes a new wrapper
    // flagged as owner.
    Base_Settings ret = (cPtr == IntPtr.Zero) ? null : new Base_Settings(cPtr, true);
    return ret;
  }

  /// <summary>
  /// ConcurrentMode and Common_ConcurrentMode share the value 0, so they are the same Id, and
  /// ToString on 0 may print either name. UserDefined sits at 10000, well above the built-in ids 0
  /// to 3.
  /// </summary>
  public enum Id {
    ConcurrentMode = 0,
    Common_ConcurrentMode = 0,
    UseExceptions = 1,
    SubprocessMode = 2,
    EvaluationAnalytics = 3,
    UserDefined = 10000
  }

  public void SetValue(Base_Settings.Id theId, int theVal) {
    // The overload is picked by the C# argument type: SetValue(id, 1) reaches this int setter,
    // SetValue(id, 1.0) the double one, and SetValue(id, true) the bool one.
    EvdaRexCorePINVOKE.Base_Settings_SetValue__SWIG_0(swigCPtr, (int)theId, theVal);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetValue(Base_Settings.Id theId, double theVal) {
    EvdaRexCorePINVOKE.Base_Settings_SetValue__SWIG_1(swigCPtr, (int)theId, theVal);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetValue(Base_Settings.Id theId, bool theVal) {
    EvdaRexCorePINVOKE.Base_Settings_SetValue__SWIG_2(swigCPtr, (int)theId, theVal);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public int IntValue(Base_Settings.Id theId, int theDefaultVal) {
    int ret = EvdaRexCorePINVOKE.Base_Settings_IntValue(swigCPtr, (int)theId, theDefaultVal);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public double DoubleValue(Base_Settings.Id theId, double theDefaultVal) {
    double ret = EvdaRexCorePINVOKE.Base_Settings_DoubleValue(swigCPtr, (int)theId, theDefaultVal);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool BoolValue(Base_Settings.Id theId, bool theDefaultVal) {
    bool ret = EvdaRexCorePINVOKE.Base_Settings_BoolValue(swigCPtr, (int)theId, theDefaultVal);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void SetValue(Base_Settings.Id theId, Base_UTF16String theValue) {
    // The string is passed by handle, and a null value becomes a zero pointer.
    EvdaRexCorePINVOKE.Base_Settings_SetValue__SWIG_3(swigCPtr, (int)theId, Base_UTF16String.getCPtr(theValue));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public Base_UTF16String StringValue(Base_Settings.Id theId, Base_UTF16String theDefaultValue) {
    // The result is wrapped as owned before the error check, so if an error is thrown the
    // unreturned wrapper is released later by its finalizer.
    Base_UTF16String ret = new Base_UTF16String(EvdaRexCorePINVOKE.Base_Settings_StringValue(swigCPtr, (int)theId, Base_UTF16String.getCPtr(theDefaultValue)), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
