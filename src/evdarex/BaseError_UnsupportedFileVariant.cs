/*
 * Wraps a native error reporting that a file's variant is not among the supported ones. Both
 * strings are handed by pointer to the native constructor, and the two getters each fetch a string
 * from the native object and wrap it with ownership.
 */
namespace evdarex 
{
//-------------------------------------------------------------------------
public class BaseError_UnsupportedFileVariant : Base_Exception {
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  public BaseError_UnsupportedFileVariant(System.IntPtr cPtr, bool cMemoryOwn) : base(
    EvdaRexCorePINVOKE.BaseError_UnsupportedFileVariant_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  public static System.Runtime.InteropServices.HandleRef getCPtr(BaseError_UnsupportedFileVariant obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != System.IntPtr.Zero) {
        if (swigCMemOwn) {
          // Dispose clears ownership first, so the base, which shares swigCMemOwn, skips its own
          // delete call.
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_BaseError_UnsupportedFileVariant(swigCPtr);
        }
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// Creates exception with passed variants as message
  public BaseError_UnsupportedFileVariant(Base_UTF16String theSupportedVariants,
    Base_UTF16String theFileVariant) : this(
    EvdaRexCorePINVOKE.new_BaseError_UnsupportedFileVariant(
      Base_UTF16String.getCPtr(theSupportedVariants), 
      Base_UTF16String.getCPtr(theFileVariant)), true) {
    // If the native constructor failed, the recorded exception is retrieved and thrown from this
    // constructor.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) 
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// Supported variants
  public Base_UTF16String SupportedVariants() {
    // Returns a new Base_UTF16String on each call, wrapped with true, so the caller is responsible
    // for that returned object's native pointer.
    global::System.IntPtr cPtr = EvdaRexCorePINVOKE.BaseError_UnsupportedFileVariant_SupportedVariants(swigCPtr);
    Base_UTF16String aRet = new Base_UTF16String(cPtr, true);
    return aRet;
  }
  /// Variant in file
  public Base_UTF16String FileVariant() {
    // Same pattern as SupportedVariants, through the FileVariant entry point.
    global::System.IntPtr cPtr = EvdaRexCorePINVOKE.BaseError_UnsupportedFileVariant_FileVariant(swigCPtr);
    Base_UTF16String aRet = new Base_UTF16String(cPtr, true);
    return aRet;
  }
}
}
