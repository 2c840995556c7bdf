/*
 * Wraps a native unexpected-format error that stores a format name and exposes it through
 * FormatName. The name given at construction reaches the native side by pointer, and each
 * FormatName call returns a fresh owning wrapper of the stored name.
 */
namespace evdarex 
{
//-------------------------------------------------------------------------
public class BaseError_UnexpectedFormat : Base_Exception {
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  public BaseError_UnexpectedFormat(System.IntPtr cPtr, bool cMemoryOwn) : base(
    EvdaRexCorePINVOKE.BaseError_UnexpectedFormat_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  public static System.Runtime.InteropServices.HandleRef getCPtr(BaseError_UnexpectedFormat obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != System.IntPtr.Zero) {
        if (swigCMemOwn) {
          // The flag is cleared before the delete, so the base Dispose that follows sees it false
          // and does not delete again.
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_BaseError_UnexpectedFormat(swigCPtr);
        }
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// Creates exception with message \a theFormatName
  public BaseError_UnexpectedFormat(Base_UTF16String theFormatName) : this(
    EvdaRexCorePINVOKE.new_BaseError_UnexpectedFormat(
      Base_UTF16String.getCPtr(theFormatName)), true) {
    // Any pending native error from construction is thrown here, after the wrapper fields are
    // already set.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) 
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }


  /// Gets format name
  public Base_UTF16String FormatName() {
    global::System.IntPtr cPtr = EvdaRexCorePINVOKE.BaseError_UnexpectedFormat_FormatName(
      swigCPtr);
    // Passing true makes the returned wrapper own its pointer, so each call yields an independent
    // object the caller should dispose.
    Base_UTF16String aRet = new Base_UTF16String(cPtr, true);
    return aRet;
  }
}
}
