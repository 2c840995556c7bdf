/*
 * Wraps a native XML report generator so it can be used through the managed report-generator base
 * class. The file-name constructor creates the native object and owns it. The Generate overloads
 * pass a model checker's or B-Rep checker's native handle to it and rethrow any exception the
 * native side left pending. The base class receives an upcast pointer, while this class keeps its
 * own handle to the derived native object, so Dispose clears both. The nested BRepCheckerMode
 * class holds static int values read from native code, and SetBRepCheckerMode takes a plain int.
 */
namespace evdarex {
public class ModelCheck_XmlReportGenerator : ModelCheck_ReportGenerator {
  private System.Runtime.InteropServices.HandleRef swigCPtr;

  /// <summary>
  /// The base class gets the pointer converted by the upcast call, while this class keeps the
  /// original pointer for its own native calls; cMemoryOwn decides whether Dispose deletes the
  /// native object.
  /// </summary>
  public ModelCheck_XmlReportGenerator(System.IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelCheck_XmlReportGenerator_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero handle, so native calls receive a null pointer instead of
  /// managed code dereferencing null.
  /// </summary>
  public static System.Runtime.InteropServices.HandleRef getCPtr(ModelCheck_XmlReportGenerator obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Deletes the native object only when this wrapper owns it, and clears the flag first so a
  /// second Dispose or the finalizer cannot delete it twice. It then zeroes this level's handle and
  /// lets the base release its part; the lock stops two disposals from passing the checks at once.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock (this) {
      if (swigCPtr.Handle != System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelCheck_XmlReportGenerator(swigCPtr);
        }
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Creates the native generator for the file name and takes ownership (true); an error raised
  /// natively during construction surfaces as a managed exception right after.
  /// </summary>
  public ModelCheck_XmlReportGenerator(Base_UTF16String theFileName) : this(EvdaRexCorePINVOKE.new_ModelCheck_XmlReportGenerator(Base_UTF16String.getCPtr(theFileName)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// A pending native exception is thrown in place of returning the native result.
  /// </summary>
  public override bool Generate(ModelCheck_ModelChecker theChecker) {
    bool ret = EvdaRexCorePINVOKE.ModelCheck_XmlReportGenerator_Generate__SWIG_0(swigCPtr, ModelCheck_ModelChecker.getCPtr(theChecker));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public override bool Generate(ModelCheck_BRepChecker theChecker) {
    bool ret = EvdaRexCorePINVOKE.ModelCheck_XmlReportGenerator_Generate__SWIG_1(swigCPtr, ModelCheck_BRepChecker.getCPtr(theChecker));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Passes the native result straight through, with no pending-exception check.
  /// </summary>
  public override bool Dump() {
    bool ret = EvdaRexCorePINVOKE.ModelCheck_XmlReportGenerator_Dump(swigCPtr);
    return ret;
  }

  /// <summary>
  /// theMode is forwarded unchecked; the BRepCheckerMode fields below are named values read from
  /// native code.
  /// </summary>
  public void SetBRepCheckerMode(int theMode) {
    EvdaRexCorePINVOKE.ModelCheck_XmlReportGenerator_SetBRepCheckerMode(swigCPtr, theMode);
  }

  /// <summary>
  /// Owns a native object only so it can be created and disposed; its named values are the static
  /// int fields.
  /// </summary>
  public class BRepCheckerMode : System.IDisposable {
    private System.Runtime.InteropServices.HandleRef swigCPtr;
    protected bool swigCMemOwn;
    public BRepCheckerMode(System.IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
    }

    public static System.Runtime.InteropServices.HandleRef getCPtr(ModelCheck_XmlReportGenerator.BRepCheckerMode obj) {
      return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
    }

    ~BRepCheckerMode() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {
      lock (this) {
        if (swigCPtr.Handle != System.IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelCheck_XmlReportGenerator_BRepCheckerMode(swigCPtr);
          }
          swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
        }
      }
    }

    public BRepCheckerMode() : this(EvdaRexCorePINVOKE.new_ModelCheck_XmlReportGenerator_BRepCheckerMode(), true) {
    }

    /// <summary>
    /// Each field is read from native code once, when the class is initialised, so its value comes
    /// from the native library rather than from this source.
    /// </summary>
    public readonly static int Contents = EvdaRexCorePINVOKE.ModelCheck_XmlReportGenerator_BRepCheckerMode_Contents_get();
    public readonly static int Tools = EvdaRexCorePINVOKE.ModelCheck_XmlReportGenerator_BRepCheckerMode_Tools_get();
    public readonly static int ByLevel = EvdaRexCorePINVOKE.ModelCheck_XmlReportGenerator_BRepCheckerMode_ByLevel_get();
    public readonly static int ByShape = EvdaRexCorePINVOKE.ModelCheck_XmlReportGenerator_BRepCheckerMode_ByShape_get();
    public readonly static int All = EvdaRexCorePINVOKE.ModelCheck_XmlReportGenerator_BRepCheckerMode_All_get();
  }
}
}
