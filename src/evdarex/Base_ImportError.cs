/*
 * Wraps a native import-failure record holding a message and the context where it arose; unlike
 * Base_Exception it is a plain disposable object, not something that can be thrown.
 */
namespace evdarex 
{
//-------------------------------------------------------------------------
public class Base_ImportError : System.IDisposable {
  private System.Runtime.InteropServices.HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Base_ImportError(System.IntPtr cPtr, bool cMemoryOwn) {
    // cMemoryOwn decides whether Dispose deletes the native object or only forgets the pointer.
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  public static System.Runtime.InteropServices.HandleRef getCPtr(Base_ImportError obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_ImportError() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != System.IntPtr.Zero) {
        if (swigCMemOwn) {
          // Clearing the flag before deleting ensures a later call, including one from the
          // finalizer, cannot delete twice.
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_Base_ImportError(swigCPtr);
        }
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
    }
  }

  /// Gets detailed message about the failure
  public Base_UTF16String Message() {
    // Builds a new owning string wrapper from the native message pointer on every call.
    global::System.IntPtr cPtr = EvdaRexCorePINVOKE.Base_ImportError_Message(swigCPtr);
    Base_UTF16String ret = new Base_UTF16String(cPtr, true);
    return ret;
  }

  /// Gets context in which the failure happened
  public Base_UTF16String Context() {
    global::System.IntPtr cPtr = EvdaRexCorePINVOKE.Base_ImportError_Context(swigCPtr);
    Base_UTF16String ret = new Base_UTF16String(cPtr, true);
    return ret;
  }
}
}
