/*
 * Wraps one native problem. Only code in this assembly can wrap a pointer or read it back, because
 * the constructor and getCPtr are internal. Accept hands a visitor to the native side, which
 * performs the dispatch, and disposal deletes the native object only when this wrapper owns it.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// One problem found by the model checker. The native side holds it by shared pointer.
/// </summary>
public class ModelCheck_BaseProblem : IDisposable {
  private HandleRef swigCPtr;
  /// <summary>
  /// This flag is private, unlike swigCMemOwn in the other wrappers, so derived classes cannot
  /// change ownership directly.
  /// </summary>
  private bool swigCMemOwnBase;

  internal ModelCheck_BaseProblem(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwnBase = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ModelCheck_BaseProblem obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelCheck_BaseProblem() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnBase) {
          swigCMemOwnBase = false;
          EvdaRexCorePINVOKE.delete_ModelCheck_BaseProblem(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// The shown body always calls the native Accept, sending a zero pointer for a null visitor, and
  /// rethrows any native error recorded during the call.
  /// </summary>
  public virtual void Accept(ModelCheck_ProblemVisitor theVisitor) {
    EvdaRexCorePINVOKE.ModelCheck_BaseProblem_Accept(swigCPtr, ModelCheck_ProblemVisitor.getCPtr(theVisitor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

}

}
