/*
 * Wraps a native missing-module error object that carries a message, as a Base_Exception subclass;
 * the message constructor creates and owns it, and Dispose releases it before delegating to the
 * base.
 */
namespace evdarex 
{
//-------------------------------------------------------------------------
public class BaseError_MissingModule : Base_Exception {
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// The base gets the pointer after BaseError_MissingModule_SWIGUpcast, while swigCPtr here keeps
  /// cPtr unchanged for the delete call.
  /// </summary>
  public BaseError_MissingModule(System.IntPtr cPtr, bool cMemoryOwn) : base(
    EvdaRexCorePINVOKE.BaseError_MissingModule_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  public static System.Runtime.InteropServices.HandleRef getCPtr(BaseError_MissingModule obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_BaseError_MissingModule(swigCPtr);
        }
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// Creates exception with message \a theMessage
  public BaseError_MissingModule(Base_UTF16String theMessage) : this(
    EvdaRexCorePINVOKE.new_BaseError_MissingModule(Base_UTF16String.getCPtr(theMessage)), true) {
    // A failure recorded by the native constructor is rethrown here as a managed exception once
    // the wrapper fields are set.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) 
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }
}
}
