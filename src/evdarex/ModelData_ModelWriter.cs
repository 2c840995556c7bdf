/*
 * Wraps a native model writer that saves a ModelData_Model or ModelData_BIMModel to a file path. A
 * wrapper built by the default constructor creates and owns its native object, while the pointer
 * constructor takes an existing pointer with the ownership it is given. Writer parameters and a
 * progress status are set first. Write then runs the save and returns whether it succeeded.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_ModelWriter : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// True while this wrapper must delete the native writer on disposal; it is cleared once that has
  /// happened.
  /// </summary>
  protected bool swigCMemOwn;

  public ModelData_ModelWriter(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_ModelWriter obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_ModelWriter() {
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
          // The flag is cleared before the delete and the handle is zeroed after it, so repeated
          // disposal or a later finalizer run does nothing.
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_ModelWriter(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_ModelWriter() : this(EvdaRexCorePINVOKE.new_ModelData_ModelWriter(), true) {
  }

  public bool Write(ModelData_Model theModel, Base_UTF16String theFilePath) {
    bool ret = EvdaRexCorePINVOKE.ModelData_ModelWriter_Write__SWIG_0(swigCPtr, ModelData_Model.getCPtr(theModel), Base_UTF16String.getCPtr(theFilePath));
    // Any exception the native call left pending is thrown here before the boolean result is
    // returned.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool Write(ModelData_BIMModel theModel, Base_UTF16String theFilePath) {
    bool ret = EvdaRexCorePINVOKE.ModelData_ModelWriter_Write__SWIG_1(swigCPtr, ModelData_BIMModel.getCPtr(theModel), Base_UTF16String.getCPtr(theFilePath));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void SetWriterParameters(Base_WriterParameters theParameters) {
    EvdaRexCorePINVOKE.ModelData_ModelWriter_SetWriterParameters(swigCPtr, Base_WriterParameters.getCPtr(theParameters));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void SetProgressStatus(Base_ProgressStatus theProgressStatus) {
    EvdaRexCorePINVOKE.ModelData_ModelWriter_SetProgressStatus(swigCPtr, Base_ProgressStatus.getCPtr(theProgressStatus));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public Base_ProgressStatus ProgressStatus() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_ModelWriter_ProgressStatus(swigCPtr);
    // The wrapper around the returned pointer is created with ownership set to true.
    return new Base_ProgressStatus(cPtr, true);
  }

}

}
