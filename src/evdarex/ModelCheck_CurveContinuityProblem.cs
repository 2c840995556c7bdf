/*
 * Wraps a native curve-continuity object one level below ModelCheck_ContinuityProblem. Each level
 * of the chain keeps its own handle and its own ownership flag. Dispose unwinds from this class
 * down through the bases.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A curve lacks the continuity the checker asks for.
/// </summary>
public class ModelCheck_CurveContinuityProblem : ModelCheck_ContinuityProblem {
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  /// <summary>
  /// The base is given an upcast pointer and true, whatever cMemoryOwn says. Only
  /// swigCMemOwnDerived follows the caller's choice.
  /// </summary>
  internal ModelCheck_CurveContinuityProblem(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelCheck_CurveContinuityProblem_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ModelCheck_CurveContinuityProblem obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnDerived) {
          // The flag is cleared before the native delete call, so a second Dispose, or the
          // finalizer after an explicit Dispose, never deletes this handle twice.
          swigCMemOwnDerived = false;
          EvdaRexCorePINVOKE.delete_ModelCheck_CurveContinuityProblem(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
