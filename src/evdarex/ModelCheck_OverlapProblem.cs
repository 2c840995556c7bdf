/*
 * Wraps a native overlap problem between two edges and exposes both edges, their deviation
 * segments and the required distance. Each accessor calls EvdaRexCorePINVOKE with this level's
 * handle and rethrows any pending native error before it returns. Ownership differs by result: the
 * edge wrappers and the segment iterator own their native objects, while the segments the iterator
 * yields do not. Disposal releases this level's native object first and then lets the base release
 * the upcast one.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {

public class ModelCheck_OverlapProblem : ModelCheck_BaseProblem {
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  /// <summary>
  /// The base always owns the upcast pointer; cMemoryOwn applies only to the derived pointer kept
  /// here.
  /// </summary>
  internal ModelCheck_OverlapProblem(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelCheck_OverlapProblem_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ModelCheck_OverlapProblem obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwnDerived) {
        swigCMemOwnDerived = false;
        EvdaRexCorePINVOKE.delete_ModelCheck_OverlapProblem(swigCPtr);
      }
      swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_Edge Edge1() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelCheck_OverlapProblem_Edge1(swigCPtr);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    // A zero pointer becomes null, so callers must check the result before using the first edge.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Edge(cPtr, true);
  }

  public ModelData_Edge Edge2() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelCheck_OverlapProblem_Edge2(swigCPtr);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    // As with Edge1, a zero pointer yields null rather than an empty edge wrapper.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Edge(cPtr, true);
  }

  public SegmentIterator Segments() {
    SegmentIterator ret = new SegmentIterator(EvdaRexCorePINVOKE.ModelCheck_OverlapProblem_Segments(swigCPtr), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// The value is read from the native object on every call; the wrapper caches nothing.
  /// </summary>
  public double ReqDistance() {
    double ret = EvdaRexCorePINVOKE.ModelCheck_OverlapProblem_ReqDistance(swigCPtr);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public override void Accept(ModelCheck_ProblemVisitor theVisitor) {
    EvdaRexCorePINVOKE.ModelCheck_OverlapProblem_Accept(swigCPtr, ModelCheck_ProblemVisitor.getCPtr(theVisitor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public class SegmentIterator : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public SegmentIterator(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(SegmentIterator obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~SegmentIterator() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Ownership is cleared before the delete and the handle is zeroed afterwards, so repeated
    /// calls on this instance delete at most once.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if(swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelCheck_OverlapProblem_SegmentIterator(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    public bool HasNext() {
      bool ret = EvdaRexCorePINVOKE.ModelCheck_OverlapProblem_SegmentIterator_HasNext(swigCPtr);
      return ret;
    }

    /// <summary>
    /// The segment wrapper is created without ownership, so disposing it never deletes the native
    /// segment.
    /// </summary>
    public ModelCheck_DeviationSegment Next() {
      ModelCheck_DeviationSegment ret = new ModelCheck_DeviationSegment(EvdaRexCorePINVOKE.ModelCheck_OverlapProblem_SegmentIterator_Next(swigCPtr), false);
      return ret;
    }
  }
}

}
