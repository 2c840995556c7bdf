/*
 * Wraps a native model reader that loads a file into a ModelData_Model or ModelData_BIMModel. The
 * default constructor creates the native object and owns it, while the pointer constructor adopts
 * an existing pointer with the ownership it is given. Reader parameters and a progress status are
 * passed to the native side through the setters. Read then does the load and reports success as a
 * boolean.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_ModelReader : IDisposable {
  /// <summary>
  /// Native pointer, tied to this wrapper so the wrapper stays reachable during native calls; it is
  /// set to zero once disposed.
  /// </summary>
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_ModelReader(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_ModelReader obj) {
    // A null wrapper becomes a zero handle, so the native side receives a null pointer instead of
    // a managed error here.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_ModelReader() {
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
          // The flag is cleared before the delete and the handle is zeroed afterwards, so a second
          // Dispose, or the finalizer after Dispose, deletes nothing.
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_ModelReader(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_ModelReader() : this(EvdaRexCorePINVOKE.new_ModelData_ModelReader(), true) {
  }

  public bool Read(Base_UTF16String theFilePath, ModelData_Model theModel) {
    bool ret = EvdaRexCorePINVOKE.ModelData_ModelReader_Read__SWIG_0(swigCPtr, Base_UTF16String.getCPtr(theFilePath), ModelData_Model.getCPtr(theModel));
    // A native error recorded during the call is rethrown here as a managed exception, so a false
    // result means the read returned without raising one.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool Read(Base_UTF16String theFilePath, ModelData_BIMModel theModel) {
    bool ret = EvdaRexCorePINVOKE.ModelData_ModelReader_Read__SWIG_1(swigCPtr, Base_UTF16String.getCPtr(theFilePath), ModelData_BIMModel.getCPtr(theModel));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void SetReaderParameters(Base_ReaderParameters theParameters) {
    EvdaRexCorePINVOKE.ModelData_ModelReader_SetReaderParameters(swigCPtr, Base_ReaderParameters.getCPtr(theParameters));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetProgressStatus(Base_ProgressStatus theProgressStatus) {
    EvdaRexCorePINVOKE.ModelData_ModelReader_SetProgressStatus(swigCPtr, Base_ProgressStatus.getCPtr(theProgressStatus));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public Base_ProgressStatus ProgressStatus() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_ModelReader_ProgressStatus(swigCPtr);
    return new Base_ProgressStatus(cPtr, true);
  }

}

}
