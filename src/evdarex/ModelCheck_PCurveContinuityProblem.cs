/*
 * Wraps a native continuity problem tied to a 2D parametric curve, with a public constructor that
 * builds the problem from a continuity value, a shape and a source curve. PCurve reads the curve
 * back and Accept forwards a visitor, and each rethrows any pending native error. Disposal deletes
 * this level's native object if it is owned, then chains to the continuity base.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {

public class ModelCheck_PCurveContinuityProblem : ModelCheck_ContinuityProblem {
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  internal ModelCheck_PCurveContinuityProblem(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelCheck_PCurveContinuityProblem_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ModelCheck_PCurveContinuityProblem obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwnDerived) {
        swigCMemOwnDerived = false;
        EvdaRexCorePINVOKE.delete_ModelCheck_PCurveContinuityProblem(swigCPtr);
      }
      swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// The continuity enum crosses as its int value, and a null shape or curve reaches the native
  /// side as a zero pointer through getCPtr.
  /// </summary>
  public ModelCheck_PCurveContinuityProblem(ModelCheck_Continuity theContinuity, ModelData_Shape theShape, ModelData_Curve2d theSource) : this(EvdaRexCorePINVOKE.new_ModelCheck_PCurveContinuityProblem((int)theContinuity, ModelData_Shape.getCPtr(theShape), ModelData_Curve2d.getCPtr(theSource)), true) {
  }

  public ModelData_Curve2d PCurve() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelCheck_PCurveContinuityProblem_PCurve(swigCPtr);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    // A zero result maps to null; otherwise the curve wrapper owns its native object.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Curve2d(cPtr, true);
  }

  public override void Accept(ModelCheck_ProblemVisitor theVisitor) {
    EvdaRexCorePINVOKE.ModelCheck_PCurveContinuityProblem_Accept(swigCPtr, ModelCheck_ProblemVisitor.getCPtr(theVisitor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }
}

}
