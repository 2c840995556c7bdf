/*
 * Base wrapper for tolerance problems, such as the edge-tolerance problem, that supplies the
 * stored tolerance and a subtype value read from the native object. Its constructor hands an
 * upcast pointer to ModelCheck_BaseProblem with ownership, and keeps the original pointer together
 * with the caller's ownership flag for its own Dispose.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {

public class ModelCheck_ToleranceProblem : ModelCheck_BaseProblem {
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  internal ModelCheck_ToleranceProblem(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelCheck_ToleranceProblem_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ModelCheck_ToleranceProblem obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Calls base.Dispose after releasing this level, so the whole chain of wrappers is torn down in
  /// order.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwnDerived) {
        swigCMemOwnDerived = false;
        EvdaRexCorePINVOKE.delete_ModelCheck_ToleranceProblem(swigCPtr);
      }
      swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public double StoredTolerance() {
    double ret = EvdaRexCorePINVOKE.ModelCheck_ToleranceProblem_StoredTolerance(swigCPtr);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public ModelCheck_ProblemType SubType() {
    // The native int is cast straight to the enum, so a value that matches no member still comes
    // back unchanged.
    ModelCheck_ProblemType ret = (ModelCheck_ProblemType)EvdaRexCorePINVOKE.ModelCheck_ToleranceProblem_SubType(swigCPtr);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public override void Accept(ModelCheck_ProblemVisitor arg0) {
    EvdaRexCorePINVOKE.ModelCheck_ToleranceProblem_Accept(swigCPtr, ModelCheck_ProblemVisitor.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }
}

}
