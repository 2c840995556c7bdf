/*
 * Wraps a native continuity-problem object. The base class is handed an upcast handle made from
 * the same pointer and is always told it owns that handle, while swigCPtr keeps the pointer as
 * given. Dispose releases this class's handle first and then passes control to the base.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A curve or surface lacks the continuity the checker asks for.
/// </summary>
public class ModelCheck_ContinuityProblem : ModelCheck_BaseProblem {
  private HandleRef swigCPtr;
  /// <summary>
  /// Tracks ownership of swigCPtr only. It is kept apart from the base class's flag because the
  /// base constructor is always passed true for its own upcast handle.
  /// </summary>
  private bool swigCMemOwnDerived;

  internal ModelCheck_ContinuityProblem(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelCheck_ContinuityProblem_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ModelCheck_ContinuityProblem obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnDerived) {
          swigCMemOwnDerived = false;
          EvdaRexCorePINVOKE.delete_ModelCheck_ContinuityProblem(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
