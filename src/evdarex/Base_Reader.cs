/*
 * Wraps a native file reader. ReadFile hands a file name to the native reader, and the two
 * Transfer overloads fill either a ModelData_Model or a ModelData_BIMModel, each returning the
 * native success flag. Every call that can record a native error checks the pending-exception slot
 * right after the call and rethrows the error as a .NET exception. Statistics returns a new
 * wrapper that owns its native object, so the caller disposes it.
 */
namespace evdarex {
using System;
using System.Runtime.InteropServices;

public class Base_Reader : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Base_Reader(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(Base_Reader obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_Reader() {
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
          EvdaRexCorePINVOKE.delete_Base_Reader(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public bool ReadFile(Base_UTF16String theFileName) {
    bool ret = EvdaRexCorePINVOKE.Base_Reader_ReadFile(swigCPtr, Base_UTF16String.getCPtr(theFileName));
    // A native error recorded during the call is thrown here, before any result is returned.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool Transfer(ModelData_Model theModel) {
    // The overload is chosen by the C# model type: a ModelData_Model goes to the SWIG_0 entry
    // point, a ModelData_BIMModel to SWIG_1.
    bool ret = EvdaRexCorePINVOKE.Base_Reader_Transfer__SWIG_0(swigCPtr, ModelData_Model.getCPtr(theModel));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool Transfer(ModelData_BIMModel theModel) {
    bool ret = EvdaRexCorePINVOKE.Base_Reader_Transfer__SWIG_1(swigCPtr, ModelData_BIMModel.getCPtr(theModel));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public Base_ReaderStatistics Statistics() {
    // Ownership flag true: disposing the returned statistics deletes its native object.
    Base_ReaderStatistics ret = new Base_ReaderStatistics(EvdaRexCorePINVOKE.Base_Reader_Statistics(swigCPtr), true);
    return ret;
  }

  public void SetProgressStatus(Base_ProgressStatus theProgressStatus) {
    // Only the handle is passed; this wrapper keeps no managed reference to theProgressStatus
    // after the call.
    EvdaRexCorePINVOKE.Base_Reader_SetProgressStatus(swigCPtr, Base_ProgressStatus.getCPtr(theProgressStatus));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

}

}
