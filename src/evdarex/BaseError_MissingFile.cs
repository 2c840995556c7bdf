/*
 * Wraps a native missing-file error object as a Base_Exception; the parameterless constructor
 * creates that object and owns it, and Dispose deletes it at most once before the base clears its
 * own handle.
 */
namespace evdarex 
{
//-------------------------------------------------------------------------
public class BaseError_MissingFile : Base_Exception {
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  public BaseError_MissingFile(System.IntPtr cPtr, bool cMemoryOwn) : base(
    EvdaRexCorePINVOKE.BaseError_MissingFile_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  public static System.Runtime.InteropServices.HandleRef getCPtr(BaseError_MissingFile obj) {
    // A null wrapper yields a zero handle, so native calls receive a null pointer rather than
    // failing here.
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_BaseError_MissingFile(swigCPtr);
        }
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public BaseError_MissingFile() : this(EvdaRexCorePINVOKE.new_BaseError_MissingFile(), true) {
  }
}
}
