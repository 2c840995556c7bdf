/*
 * Wraps a native export-failure record that is not an exception: it carries a message, the context
 * in which the failure happened and optionally the shape involved. Each getter calls the native
 * side and returns a new wrapper, and the record itself is released once through Dispose or the
 * finalizer.
 */
namespace evdarex 
{
//-------------------------------------------------------------------------
public class Base_ExportError : System.IDisposable {
  private System.Runtime.InteropServices.HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Base_ExportError(System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  public static System.Runtime.InteropServices.HandleRef getCPtr(Base_ExportError obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_ExportError() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      // A zero handle means the object was disposed or holds no pointer, so repeated Dispose calls
      // do nothing.
      if (swigCPtr.Handle != System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_Base_ExportError(swigCPtr);
        }
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
    }
  }

  /// Gets detailed message about the failure
  public Base_UTF16String Message() {
    global::System.IntPtr cPtr = EvdaRexCorePINVOKE.Base_ExportError_Message(swigCPtr);
    Base_UTF16String ret = new Base_UTF16String(cPtr, true);
    return ret;
  }

  /// Gets context in which the failure happened
  public Base_UTF16String Context() {
    global::System.IntPtr cPtr = EvdaRexCorePINVOKE.Base_ExportError_Context(swigCPtr);
    Base_UTF16String ret = new Base_UTF16String(cPtr, true);
    return ret;
  }

  /// Returns shape involved in failure or null
  public ModelData_Shape Shape() {
    global::System.IntPtr cPtr = EvdaRexCorePINVOKE.Base_ExportError_Shape(swigCPtr);
    // A zero pointer means no shape was involved and becomes null; otherwise the shape wrapper
    // owns the returned pointer.
    if (cPtr != global::System.IntPtr.Zero) {
      return new ModelData_Shape(cPtr, true);
    } else {
      return null;
    }
  }
}
}
