/*
 * Wraps a native writer, and each operation forwards swigCPtr and its argument's pointer to
 * EvdaRexCorePINVOKE. A native error recorded during a call is rethrown as a managed exception
 * before the boolean result is returned, so a failure can show up either way. Derived writers
 * override Dispose, delete through their own native function and then call this one.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Writes a model to a file in one format: Transfer takes the model, WriteFile writes it.
/// </summary>
public class Base_Writer : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Base_Writer(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(Base_Writer obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_Writer() {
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
          EvdaRexCorePINVOKE.delete_Base_Writer(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// A null model is sent as a zero pointer, and the model wrapper is not kept after the call.
  /// </summary>
  public bool Transfer(ModelData_Model theModel) {
    bool ret = EvdaRexCorePINVOKE.Base_Writer_Transfer(swigCPtr, ModelData_Model.getCPtr(theModel));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool WriteFile(Base_UTF16String theFileName) {
    bool ret = EvdaRexCorePINVOKE.Base_Writer_WriteFile(swigCPtr, Base_UTF16String.getCPtr(theFileName));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

}

}
