using System;
using System.Runtime.InteropServices;

namespace evdarex {

public abstract class ModelCheck_ReportGenerator : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public abstract bool Generate(ModelCheck_ModelChecker theChecker);

  public abstract bool Generate(ModelCheck_BRepChecker theChecker);

  public abstract bool Dump();

  public ModelCheck_ReportGenerator(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelCheck_ReportGenerator obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelCheck_ReportGenerator() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The release happens once: under the lock, ownership is cleared before the delete and the
  /// handle is zeroed afterwards.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelCheck_ReportGenerator(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

}

}
