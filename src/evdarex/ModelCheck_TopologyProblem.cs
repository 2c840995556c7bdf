using System;
using System.Runtime.InteropServices;

namespace evdarex {

public class ModelCheck_TopologyProblem : ModelCheck_BaseProblem {
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  internal ModelCheck_TopologyProblem(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelCheck_TopologyProblem_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ModelCheck_TopologyProblem obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwnDerived) {
          swigCMemOwnDerived = false;
          EvdaRexCorePINVOKE.delete_ModelCheck_TopologyProblem(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// This constructor takes no shapes and, unlike the list overload, does not check for a pending
  /// native error.
  /// </summary>
  public ModelCheck_TopologyProblem(ReasonEnum theReason) : this(EvdaRexCorePINVOKE.new_ModelCheck_TopologyProblem__SWIG_0((int)theReason), true) {
  }

  public ModelCheck_TopologyProblem(ReasonEnum theReason, ModelData_ShapeList theShapeList) : this(EvdaRexCorePINVOKE.new_ModelCheck_TopologyProblem__SWIG_1((int)theReason, ModelData_ShapeList.getCPtr(theShapeList)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_ShapeList Shapes() {
    // Ownership is false, so disposing or finalizing the returned wrapper deletes nothing; the
    // list's lifetime stays with the native side.
    ModelData_ShapeList ret = new ModelData_ShapeList(EvdaRexCorePINVOKE.ModelCheck_TopologyProblem_Shapes(swigCPtr), false);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public ReasonEnum Reason() {
    // The native integer is cast directly, so a value outside 0 to 6 would come back as an unnamed
    // ReasonEnum value.
    ReasonEnum ret = (ReasonEnum)EvdaRexCorePINVOKE.ModelCheck_TopologyProblem_Reason(swigCPtr);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public override void Accept(ModelCheck_ProblemVisitor theVisitor) {
    EvdaRexCorePINVOKE.ModelCheck_TopologyProblem_Accept(swigCPtr, ModelCheck_ProblemVisitor.getCPtr(theVisitor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Members take the implicit values 0 to 6 in declared order, and those integers are what cross
  /// to native code. Reordering or inserting members changes which reason native code sees.
  /// </summary>
  public enum ReasonEnum {
    BadEdgesOrientation,
    BadWiresOrientation,
    CodirectionalEdges,
    NoGeometry,
    NoSubshapes,
    NotClosed,
    RepeatingSubshape
  }

}

}
