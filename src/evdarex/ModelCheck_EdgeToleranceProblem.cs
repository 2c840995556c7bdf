/*
 * Wraps a native edge-tolerance problem for managed code, forwarding each query through
 * EvdaRexCorePINVOKE and rethrowing any pending native error as a managed exception right after
 * the call. The class keeps its own handle alongside the upcast handle it gives its base, and on
 * disposal releases its own handle before chaining to the base. Segments() returns a nested
 * iterator that owns its native object, while the segments that iterator yields are wrapped
 * without ownership.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {

public class ModelCheck_EdgeToleranceProblem : ModelCheck_ToleranceProblem {
  private HandleRef swigCPtr;
  private bool swigCMemOwnDerived;

  /// <summary>
  /// The base always takes ownership of the upcast pointer, while cMemoryOwn decides only whether
  /// this level deletes the derived native object.
  /// </summary>
  internal ModelCheck_EdgeToleranceProblem(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelCheck_EdgeToleranceProblem_SWIGSmartPtrUpcast(cPtr), true) {
    swigCMemOwnDerived = cMemoryOwn;
    // HandleRef ties the wrapper to the pointer, so the garbage collector cannot finalize the
    // wrapper while a native call is still using the handle.
    swigCPtr = new HandleRef(this, cPtr);
  }

  internal static HandleRef getCPtr(ModelCheck_EdgeToleranceProblem obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The lock and the zeroed handle make a repeated Dispose skip the delete, and base.Dispose runs
  /// even when this level held nothing.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if(swigCMemOwnDerived) {
        swigCMemOwnDerived = false;
        EvdaRexCorePINVOKE.delete_ModelCheck_EdgeToleranceProblem(swigCPtr);
      }
      swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_Face Face() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelCheck_EdgeToleranceProblem_Face(swigCPtr);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    // A zero pointer becomes null; otherwise the returned face wrapper owns its native object.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Face(cPtr, true);
  }

  public SegmentIterator Segments() {
    SegmentIterator ret = new SegmentIterator(EvdaRexCorePINVOKE.ModelCheck_EdgeToleranceProblem_Segments(swigCPtr), true);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public override void Accept(ModelCheck_ProblemVisitor theVisitor) {
    EvdaRexCorePINVOKE.ModelCheck_EdgeToleranceProblem_Accept(swigCPtr, ModelCheck_ProblemVisitor.getCPtr(theVisitor));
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

    protected virtual void Dispose(bool disposing) {
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if(swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelCheck_EdgeToleranceProblem_SegmentIterator(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    public bool HasNext() {
      bool ret = EvdaRexCorePINVOKE.ModelCheck_EdgeToleranceProblem_SegmentIterator_HasNext(swigCPtr);
      return ret;
    }

    public ModelCheck_DeviationSegment Next() {
      // Passing false means that disposing the returned segment leaves the native segment alone.
      ModelCheck_DeviationSegment ret = new ModelCheck_DeviationSegment(EvdaRexCorePINVOKE.ModelCheck_EdgeToleranceProblem_SegmentIterator_Next(swigCPtr), false);
      return ret;
    }
  }
}

}
