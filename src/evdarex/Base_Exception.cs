/*
 * Root wrapper that lets native errors be thrown and caught as System.Exception while it holds and
 * releases a native exception object. The message text comes from the native side through What,
 * and the derived error wrappers share the ownership flag, so only one delete happens per object.
 */
namespace evdarex 
{
//-------------------------------------------------------------------------
public class Base_Exception : System.Exception, System.IDisposable {
  private System.Runtime.InteropServices.HandleRef swigCPtr;
  /// <summary>
  /// Protected so subclasses can clear it in their Dispose, which stops this class deleting through
  /// its upcast pointer.
  /// </summary>
  protected bool swigCMemOwn;

  public Base_Exception (System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  public static System.Runtime.InteropServices.HandleRef getCPtr (Base_Exception obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_Exception () {
    Dispose(false);
  }

  public void Dispose () {
    Dispose(true);
    // After Dispose(true) the finalizer has nothing left to do, so it is suppressed.
    System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose (bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_Base_Exception (swigCPtr);
        }
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
    }
  }

  public override string Message {
    // Asks the native object for its text on each read, so the default System.Exception message is
    // not what callers see.
    get { return What ().ToString (); }
  }

  /// Creates exception with message \a theWhat
  public Base_Exception (Base_UTF16String theWhat)
  : this (EvdaRexCorePINVOKE.new_Base_Exception (Base_UTF16String.getCPtr (theWhat)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) 
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// Gets exception message
  public Base_UTF16String What () {
    global::System.IntPtr cPtr = EvdaRexCorePINVOKE.Base_Exception_What (swigCPtr);
    Base_UTF16String ret = new Base_UTF16String (cPtr, true);
    return ret;
  }
}
}
