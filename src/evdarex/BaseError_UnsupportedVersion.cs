/*
 * Wraps a native unsupported-version error built either from a file version plus a minimum and
 * maximum supported version, or from a file version plus a single supported version. The two
 * constructors reach two separate native entry points chosen by argument count, and each checks
 * for a pending native exception. The getters return owning wrappers of the stored version
 * strings.
 */
namespace evdarex 
{
//-------------------------------------------------------------------------
public class BaseError_UnsupportedVersion : Base_Exception {
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  public BaseError_UnsupportedVersion(System.IntPtr cPtr, bool cMemoryOwn) : base(
    EvdaRexCorePINVOKE.BaseError_UnsupportedVersion_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  public static System.Runtime.InteropServices.HandleRef getCPtr(BaseError_UnsupportedVersion obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_BaseError_UnsupportedVersion(swigCPtr);
        }
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// Creates exception with passed versions as message
  public BaseError_UnsupportedVersion(Base_UTF16String theFileVersion,
    Base_UTF16String theMinSupportedVersion,
    Base_UTF16String theMaxSupportedVersion) :
    this(EvdaRexCorePINVOKE.new_BaseError_UnsupportedVersion__SWIG_0(
      Base_UTF16String.getCPtr(theFileVersion), 
      Base_UTF16String.getCPtr(theMinSupportedVersion),
      Base_UTF16String.getCPtr(theMaxSupportedVersion)), true) {
    // A pending native exception from the three-argument native constructor is thrown here, so
    // callers never receive an error object whose construction failed.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) 
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Two-argument form: calls the second native constructor with the file version and one supported
  /// version instead of a range.
  /// </summary>
  public BaseError_UnsupportedVersion (Base_UTF16String theFileVersion,
    Base_UTF16String theSupportedVersion) : this (
    EvdaRexCorePINVOKE.new_BaseError_UnsupportedVersion__SWIG_1 (
      Base_UTF16String.getCPtr(theFileVersion),
      Base_UTF16String.getCPtr (theSupportedVersion)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending)
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve ();
  }

  /// Unsupported version from the file
  public Base_UTF16String FileVersion() {
    // Each call wraps the returned pointer anew with ownership set, so repeated calls give
    // separate objects.
    global::System.IntPtr cPtr = EvdaRexCorePINVOKE.BaseError_UnsupportedVersion_FileVersion(swigCPtr);
    Base_UTF16String aRet = new Base_UTF16String(cPtr, true);
    return aRet;
  }
  /// Minimal supported version
  public Base_UTF16String MinSupportedVersion() {
    // Reads the lower bound from the native object; what it holds after the two-argument
    // constructor depends on the native side.
    global::System.IntPtr cPtr = EvdaRexCorePINVOKE.BaseError_UnsupportedVersion_MinSupportedVersion(swigCPtr);
    Base_UTF16String aRet = new Base_UTF16String(cPtr, true);
    return aRet;
  }
  /// Maximal supported version
  public Base_UTF16String MaxSupportedVersion() {
    global::System.IntPtr cPtr = EvdaRexCorePINVOKE.BaseError_UnsupportedVersion_MaxSupportedVersion(swigCPtr);
    Base_UTF16String aRet = new Base_UTF16String(cPtr, true);
    return aRet;
  }
}
}
