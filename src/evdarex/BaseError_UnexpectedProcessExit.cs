/*
 * Wraps a native unexpected-process-exit error that records an integer exit code, which ExitCode
 * reads back.
 */
namespace evdarex 
{
//-------------------------------------------------------------------------
public class BaseError_UnexpectedProcessExit : Base_Exception {
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  public BaseError_UnexpectedProcessExit(System.IntPtr cPtr, bool cMemoryOwn) : base(
    EvdaRexCorePINVOKE.BaseError_UnexpectedProcessExit_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  public static System.Runtime.InteropServices.HandleRef getCPtr(BaseError_UnexpectedProcessExit obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != System.IntPtr.Zero) {
        if (swigCMemOwn) {
          // The ownership flag is cleared before the delete so the base Dispose that follows sees
          // it false.
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_BaseError_UnexpectedProcessExit(swigCPtr);
        }
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// The int goes unchanged to the native constructor, and the owned result is wrapped by the
  /// pointer constructor.
  /// </summary>
  public BaseError_UnexpectedProcessExit(int theExitCode) 
    : this(EvdaRexCorePINVOKE.new_BaseError_UnexpectedProcessExit(
      theExitCode), true) {
  }

  /// Gets exit code
  public int ExitCode() {
    // Reads the stored code from the native object on each call rather than from a managed field.
    int ret = EvdaRexCorePINVOKE.BaseError_UnexpectedProcessExit_ExitCode(
      swigCPtr);
    return ret; 
  }
}
}
