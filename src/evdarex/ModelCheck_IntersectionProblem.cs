/*
 * Wraps a native intersection problem, which managed code can also create empty through the public
 * constructor. Points() returns a nested iterator that owns its native object, and each point it
 * yields is a new wrapper that owns its own native point, so disposing a point frees that native
 * object. A native error left pending after Points or Accept is rethrown as a managed exception
 * before either returns.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {

public class ModelCheck_IntersectionProblem : ModelCheck_BaseProblem {
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  internal ModelCheck_IntersectionProblem(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelCheck_IntersectionProblem_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ModelCheck_IntersectionProblem obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Clears this level's handle before calling base.Dispose, so a second call deletes nothing at
  /// this level.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwnDerived) {
        swigCMemOwnDerived = false;
        EvdaRexCorePINVOKE.delete_ModelCheck_IntersectionProblem(swigCPtr);
      }
      swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// The new native object is owned, so Dispose at this level deletes it.
  /// </summary>
  public ModelCheck_IntersectionProblem() : this(EvdaRexCorePINVOKE.new_ModelCheck_IntersectionProblem(), true) {
  }

  public PointIterator Points() {
    PointIterator ret = new PointIterator(EvdaRexCorePINVOKE.ModelCheck_IntersectionProblem_Points(swigCPtr), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public override void Accept(ModelCheck_ProblemVisitor theVisitor) {
    EvdaRexCorePINVOKE.ModelCheck_IntersectionProblem_Accept(swigCPtr, ModelCheck_ProblemVisitor.getCPtr(theVisitor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public class PointIterator : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public PointIterator(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    /// <summary>
    /// A null iterator maps to a zero handle, and that zero handle is what the native side
    /// receives.
    /// </summary>
    public static HandleRef getCPtr(PointIterator obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~PointIterator() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Runs from both Dispose and the finalizer; the lock and the zeroed handle limit the native
    /// delete to at most one call.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if(swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelCheck_IntersectionProblem_PointIterator(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    public bool HasNext() {
      bool ret = EvdaRexCorePINVOKE.ModelCheck_IntersectionProblem_PointIterator_HasNext(swigCPtr);
      return ret;
    }

    public ModelData_Point Next() {
      ModelData_Point ret = new ModelData_Point(EvdaRexCorePINVOKE.ModelCheck_IntersectionProblem_PointIterator_Next(swigCPtr), true);
      return ret;
    }
  }
}

}
