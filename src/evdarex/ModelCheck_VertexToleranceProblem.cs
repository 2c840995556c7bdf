using System;
using System.Runtime.InteropServices;

namespace evdarex {

public class ModelCheck_VertexToleranceProblem : ModelCheck_ToleranceProblem {
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  /// <summary>
  /// cMemoryOwn governs only the derived handle; the base always owns the upcast handle it
  /// receives.
  /// </summary>
  internal ModelCheck_VertexToleranceProblem(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelCheck_VertexToleranceProblem_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ModelCheck_VertexToleranceProblem obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The derived handle is released first and then the base releases the upcast one, all under one
  /// lock, so a racing finalizer cannot delete either handle twice.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnDerived) {
          swigCMemOwnDerived = false;
          EvdaRexCorePINVOKE.delete_ModelCheck_VertexToleranceProblem(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelCheck_VertexToleranceProblem(double theReqTolerance, double theStoredTolerance) : this(EvdaRexCorePINVOKE.new_ModelCheck_VertexToleranceProblem(theReqTolerance, theStoredTolerance), true) {
  }

  /// <summary>
  /// Any native error is rethrown before the value is returned, so a failed call throws instead of
  /// returning a double.
  /// </summary>
  public double ReqTolerance() {
    double ret = EvdaRexCorePINVOKE.ModelCheck_VertexToleranceProblem_ReqTolerance(swigCPtr);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public override void Accept(ModelCheck_ProblemVisitor theVisitor) {
    EvdaRexCorePINVOKE.ModelCheck_VertexToleranceProblem_Accept(swigCPtr, ModelCheck_ProblemVisitor.getCPtr(theVisitor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

}

}
