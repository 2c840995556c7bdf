using System;
using System.Runtime.InteropServices;

namespace evdarex {

public class ModelCheck_SizeProblem : ModelCheck_BaseProblem {
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  /// <summary>
  /// The base is always given ownership of the upcast handle, whatever cMemoryOwn says; cMemoryOwn
  /// only decides whether the derived handle is deleted.
  /// </summary>
  internal ModelCheck_SizeProblem(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelCheck_SizeProblem_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ModelCheck_SizeProblem obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnDerived) {
          swigCMemOwnDerived = false;
          EvdaRexCorePINVOKE.delete_ModelCheck_SizeProblem(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // The base releases the upcast handle inside the same lock, so both handles are dealt with
      // in one pass.
      base.Dispose(disposing);
    }
  }

  public ModelCheck_SizeProblem(double theReqSize, double theActualSize) : this(EvdaRexCorePINVOKE.new_ModelCheck_SizeProblem(theReqSize, theActualSize), true) {
  }

  public double ReqSize() {
    double ret = EvdaRexCorePINVOKE.ModelCheck_SizeProblem_ReqSize(swigCPtr);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public double ActualSize() {
    double ret = EvdaRexCorePINVOKE.ModelCheck_SizeProblem_ActualSize(swigCPtr);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public override void Accept(ModelCheck_ProblemVisitor theVisitor) {
    EvdaRexCorePINVOKE.ModelCheck_SizeProblem_Accept(swigCPtr, ModelCheck_ProblemVisitor.getCPtr(theVisitor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

}

}
