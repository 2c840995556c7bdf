/*
 * Wraps a native missing-model error object as a Base_Exception, keeping the derived pointer in
 * swigCPtr while the base holds the upcast one.
 */
namespace evdarex 
{
//-------------------------------------------------------------------------
public class BaseError_MissingModel : Base_Exception {
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  public BaseError_MissingModel(System.IntPtr cPtr, bool cMemoryOwn) : base(
    EvdaRexCorePINVOKE.BaseError_MissingModel_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  public static System.Runtime.InteropServices.HandleRef getCPtr(BaseError_MissingModel obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      // A zero handle marks an already disposed wrapper, so calling Dispose again skips the delete
      // and only reaches the base.
      if (swigCPtr.Handle != System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_BaseError_MissingModel(swigCPtr);
        }
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Passing true makes this wrapper the owner, so Dispose will delete the native object.
  /// </summary>
  public BaseError_MissingModel() : this(
    EvdaRexCorePINVOKE.new_BaseError_MissingModel(), true) {
  }
}
}
