/*
 * Wraps a native evaluation-limit error object as a Base_Exception subclass, keeping its own
 * handle to the native pointer beside the one held by the base. The message constructor creates
 * the native object and takes ownership of it; Dispose releases it once and then lets the base
 * clear its own handle.
 */
namespace evdarex 
{
//-------------------------------------------------------------------------
public class BaseError_EvaluationLimit : Base_Exception {
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  public BaseError_EvaluationLimit(System.IntPtr cPtr, bool cMemoryOwn) : base(
    EvdaRexCorePINVOKE.BaseError_EvaluationLimit_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  public static System.Runtime.InteropServices.HandleRef getCPtr(BaseError_EvaluationLimit obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != System.IntPtr.Zero) {
        if (swigCMemOwn) {
          // Clearing the shared flag before base.Dispose runs means the base only zeroes its
          // handle and issues no second delete through its upcast pointer.
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_BaseError_EvaluationLimit(swigCPtr);
        }
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// Creates exception with message \a theMessage
  public BaseError_EvaluationLimit(Base_UTF16String theMessage) : this
    (EvdaRexCorePINVOKE.new_BaseError_EvaluationLimit(
      Base_UTF16String.getCPtr(theMessage)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) 
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }
}
}
