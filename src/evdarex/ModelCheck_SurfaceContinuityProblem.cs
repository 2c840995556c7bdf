using System;
using System.Runtime.InteropServices;

namespace evdarex {

public class ModelCheck_SurfaceContinuityProblem : ModelCheck_ContinuityProblem {
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  internal ModelCheck_SurfaceContinuityProblem(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelCheck_SurfaceContinuityProblem_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ModelCheck_SurfaceContinuityProblem obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnDerived) {
          swigCMemOwnDerived = false;
          EvdaRexCorePINVOKE.delete_ModelCheck_SurfaceContinuityProblem(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// The continuity enum crosses as its integer value, and a null shape or surface becomes a zero
  /// handle through getCPtr.
  /// </summary>
  public ModelCheck_SurfaceContinuityProblem(ModelCheck_Continuity theContinuity, ModelData_Shape theShape, ModelData_Surface theSource) : this(EvdaRexCorePINVOKE.new_ModelCheck_SurfaceContinuityProblem((int)theContinuity, ModelData_Shape.getCPtr(theShape), ModelData_Surface.getCPtr(theSource)), true) {
  }

  public ModelData_Surface Surface() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelCheck_SurfaceContinuityProblem_Surface(swigCPtr);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    // A zero pointer yields null. Otherwise each call returns a fresh wrapper that owns its
    // reference, so callers should dispose each returned object.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Surface(cPtr, true);
  }

  public override void Accept(ModelCheck_ProblemVisitor theVisitor) {
    EvdaRexCorePINVOKE.ModelCheck_SurfaceContinuityProblem_Accept(swigCPtr, ModelCheck_ProblemVisitor.getCPtr(theVisitor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

}

}
