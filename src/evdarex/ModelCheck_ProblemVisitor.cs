/*
 * Wraps a native problem visitor so managed code can receive one callback per problem kind. The
 * parameterless constructor creates and owns a native object, then uses reflection to find which
 * Visit overloads a subclass overrides and registers a callback delegate for only those. When
 * native code calls back, the matching delegate wraps the raw pointer in an owning managed problem
 * object and calls the overridden Visit. Calling Visit from managed code goes into native code,
 * and any native error left pending is rethrown as a managed exception. If this wrapper owns the
 * native object, Dispose or the finalizer releases it once.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {

public class ModelCheck_ProblemVisitor : IDisposable {
  /// <summary>
  /// Handle to the native visitor; it becomes a zero handle after disposal, which is how Dispose
  /// knows it has already run.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper must delete the native object; the pointer constructor takes it from
  /// the caller, and the parameterless constructor always passes true.
  /// </summary>
  protected bool swigCMemOwn;

  /// <summary>
  /// Wraps an existing native pointer without connecting any callbacks, so nothing registers
  /// managed overrides for native calls on this object.
  /// </summary>
  public ModelCheck_ProblemVisitor(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null visitor maps to a zero handle, so passing null on to native code passes a null pointer
  /// instead of throwing here.
  /// </summary>
  public static HandleRef getCPtr(ModelCheck_ProblemVisitor obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelCheck_ProblemVisitor() {
    Dispose(false);
  }

  /// <summary>
  /// Suppressing finalization after an explicit dispose skips a second, pointless pass over the
  /// already zeroed handle.
  /// </summary>
  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The lock keeps the finalizer and an explicit Dispose from deleting the native object twice.
  /// Clearing the ownership flag before deleting and zeroing the handle afterwards makes any later
  /// call a no-op.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelCheck_ProblemVisitor_csharp(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// When a subclass overrides this overload, the explicit native base implementation is called
  /// instead of the virtual one, so a base.Visit call from inside the override does not come back
  /// through the connected callback into that same override. Otherwise the ordinary native Visit
  /// runs. The other eight overloads follow the same pattern with their own index.
  /// </summary>
  public virtual void Visit(ModelCheck_CurveContinuityProblem arg0) {
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes0)) EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_0(swigCPtr, ModelCheck_CurveContinuityProblem.getCPtr(arg0)); else EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_Visit__SWIG_0(swigCPtr, ModelCheck_CurveContinuityProblem.getCPtr(arg0));
    // Native errors are recorded instead of being thrown across the boundary; this check turns a
    // recorded error into a managed exception after the call returns.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void Visit(ModelCheck_PCurveContinuityProblem arg0) {
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes1)) EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_1(swigCPtr, ModelCheck_PCurveContinuityProblem.getCPtr(arg0)); else EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_Visit__SWIG_1(swigCPtr, ModelCheck_PCurveContinuityProblem.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void Visit(ModelCheck_EdgeToleranceProblem arg0) {
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes2)) EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_2(swigCPtr, ModelCheck_EdgeToleranceProblem.getCPtr(arg0)); else EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_Visit__SWIG_2(swigCPtr, ModelCheck_EdgeToleranceProblem.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void Visit(ModelCheck_IntersectionProblem arg0) {
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes3)) EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_3(swigCPtr, ModelCheck_IntersectionProblem.getCPtr(arg0)); else EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_Visit__SWIG_3(swigCPtr, ModelCheck_IntersectionProblem.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void Visit(ModelCheck_OverlapProblem arg0) {
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes4)) EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_4(swigCPtr, ModelCheck_OverlapProblem.getCPtr(arg0)); else EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_Visit__SWIG_4(swigCPtr, ModelCheck_OverlapProblem.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void Visit(ModelCheck_SizeProblem arg0) {
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes5)) EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_5(swigCPtr, ModelCheck_SizeProblem.getCPtr(arg0)); else EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_Visit__SWIG_5(swigCPtr, ModelCheck_SizeProblem.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void Visit(ModelCheck_SurfaceContinuityProblem arg0) {
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes6)) EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_6(swigCPtr, ModelCheck_SurfaceContinuityProblem.getCPtr(arg0)); else EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_Visit__SWIG_6(swigCPtr, ModelCheck_SurfaceContinuityProblem.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void Visit(ModelCheck_TopologyProblem arg0) {
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes7)) EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_7(swigCPtr, ModelCheck_TopologyProblem.getCPtr(arg0)); else EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_Visit__SWIG_7(swigCPtr, ModelCheck_TopologyProblem.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public virtual void Visit(ModelCheck_VertexToleranceProblem arg0) {
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes8)) EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_VisitSwigExplicitModelCheck_ProblemVisitor__SWIG_8(swigCPtr, ModelCheck_VertexToleranceProblem.getCPtr(arg0)); else EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_Visit__SWIG_8(swigCPtr, ModelCheck_VertexToleranceProblem.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// GetType() already returns the subclass type while this constructor runs, so
  /// SwigDirectorConnect finds the overrides even though the subclass constructor body has not run
  /// yet.
  /// </summary>
  public ModelCheck_ProblemVisitor() : this(EvdaRexCorePINVOKE.new_ModelCheck_ProblemVisitor_csharp(), true) {
    SwigDirectorConnect();
  }

  /// <summary>
  /// Index i of the delegates matches swigMethodTypes i and the native entry points ending in
  /// _SWIG_i. For example, a subclass that overrides only Visit(ModelCheck_SizeProblem) gets
  /// swigDelegate5 set and the other eight left null, so only size problems are routed back to
  /// managed code.
  /// </summary>
  private void SwigDirectorConnect() {
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes0))
      swigDelegate0 = new SwigDelegateModelCheck_ProblemVisitor_0(SwigDirectorMethodVisit__SWIG_0);
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes1))
      swigDelegate1 = new SwigDelegateModelCheck_ProblemVisitor_1(SwigDirectorMethodVisit__SWIG_1);
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes2))
      swigDelegate2 = new SwigDelegateModelCheck_ProblemVisitor_2(SwigDirectorMethodVisit__SWIG_2);
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes3))
      swigDelegate3 = new SwigDelegateModelCheck_ProblemVisitor_3(SwigDirectorMethodVisit__SWIG_3);
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes4))
      swigDelegate4 = new SwigDelegateModelCheck_ProblemVisitor_4(SwigDirectorMethodVisit__SWIG_4);
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes5))
      swigDelegate5 = new SwigDelegateModelCheck_ProblemVisitor_5(SwigDirectorMethodVisit__SWIG_5);
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes6))
      swigDelegate6 = new SwigDelegateModelCheck_ProblemVisitor_6(SwigDirectorMethodVisit__SWIG_6);
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes7))
      swigDelegate7 = new SwigDelegateModelCheck_ProblemVisitor_7(SwigDirectorMethodVisit__SWIG_7);
    if (SwigDerivedClassHasMethod("Visit", swigMethodTypes8))
      swigDelegate8 = new SwigDelegateModelCheck_ProblemVisitor_8(SwigDirectorMethodVisit__SWIG_8);
    // Null delegates are passed for every overload the subclass does not override.
    EvdaRexCorePINVOKE.ModelCheck_ProblemVisitor_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7, swigDelegate8);
  }

  /// <summary>
  /// GetMethod with the exact parameter-type list finds the most derived Visit overload for that
  /// type. Its declaring type is a subclass of this class only if a subclass overrode it, because
  /// IsSubclassOf returns false for the class itself.
  /// </summary>
  private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
    System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(ModelCheck_ProblemVisitor));
    return hasDerivedMethod;
  }

  /// <summary>
  /// Native code invokes this callback. A zero pointer becomes null; otherwise the problem is
  /// wrapped with ownership set, so the managed wrapper releases its native reference when it is
  /// disposed or finalized. The eight sibling callbacks behave the same way.
  /// </summary>
  private void SwigDirectorMethodVisit__SWIG_0(global::System.IntPtr arg0) {
    Visit((arg0 == global::System.IntPtr.Zero) ? null : new ModelCheck_CurveContinuityProblem(arg0, true));
  }

  private void SwigDirectorMethodVisit__SWIG_1(global::System.IntPtr arg0) {
    Visit((arg0 == global::System.IntPtr.Zero) ? null : new ModelCheck_PCurveContinuityProblem(arg0, true));
  }

  private void SwigDirectorMethodVisit__SWIG_2(global::System.IntPtr arg0) {
    Visit((arg0 == global::System.IntPtr.Zero) ? null : new ModelCheck_EdgeToleranceProblem(arg0, true));
  }

  private void SwigDirectorMethodVisit__SWIG_3(global::System.IntPtr arg0) {
    Visit((arg0 == global::System.IntPtr.Zero) ? null : new ModelCheck_IntersectionProblem(arg0, true));
  }

  private void SwigDirectorMethodVisit__SWIG_4(global::System.IntPtr arg0) {
    Visit((arg0 == global::System.IntPtr.Zero) ? null : new ModelCheck_OverlapProblem(arg0, true));
  }

  private void SwigDirectorMethodVisit__SWIG_5(global::System.IntPtr arg0) {
    Visit((arg0 == global::System.IntPtr.Zero) ? null : new ModelCheck_SizeProblem(arg0, true));
  }

  private void SwigDirectorMethodVisit__SWIG_6(global::System.IntPtr arg0) {
    Visit((arg0 == global::System.IntPtr.Zero) ? null : new ModelCheck_SurfaceContinuityProblem(arg0, true));
  }

  private void SwigDirectorMethodVisit__SWIG_7(global::System.IntPtr arg0) {
    Visit((arg0 == global::System.IntPtr.Zero) ? null : new ModelCheck_TopologyProblem(arg0, true));
  }

  private void SwigDirectorMethodVisit__SWIG_8(global::System.IntPtr arg0) {
    Visit((arg0 == global::System.IntPtr.Zero) ? null : new ModelCheck_VertexToleranceProblem(arg0, true));
  }

  /// <summary>
  /// These are the exact parameter types used for reflection. Array position i must stay in step
  /// with delegate i and with the native entry points ending in _SWIG_i.
  /// </summary>
  private static Type[] swigMethodTypes0 = new Type[] { typeof(ModelCheck_CurveContinuityProblem) };
  private static Type[] swigMethodTypes1 = new Type[] { typeof(ModelCheck_PCurveContinuityProblem) };
  private static Type[] swigMethodTypes2 = new Type[] { typeof(ModelCheck_EdgeToleranceProblem) };
  private static Type[] swigMethodTypes3 = new Type[] { typeof(ModelCheck_IntersectionProblem) };
  private static Type[] swigMethodTypes4 = new Type[] { typeof(ModelCheck_OverlapProblem) };
  private static Type[] swigMethodTypes5 = new Type[] { typeof(ModelCheck_SizeProblem) };
  private static Type[] swigMethodTypes6 = new Type[] { typeof(ModelCheck_SurfaceContinuityProblem) };
  private static Type[] swigMethodTypes7 = new Type[] { typeof(ModelCheck_TopologyProblem) };
  private static Type[] swigMethodTypes8 = new Type[] { typeof(ModelCheck_VertexToleranceProblem) };
  public delegate void SwigDelegateModelCheck_ProblemVisitor_0(global::System.IntPtr arg0);
  public delegate void SwigDelegateModelCheck_ProblemVisitor_1(global::System.IntPtr arg0);
  public delegate void SwigDelegateModelCheck_ProblemVisitor_2(global::System.IntPtr arg0);
  public delegate void SwigDelegateModelCheck_ProblemVisitor_3(global::System.IntPtr arg0);
  public delegate void SwigDelegateModelCheck_ProblemVisitor_4(global::System.IntPtr arg0);
  public delegate void SwigDelegateModelCheck_ProblemVisitor_5(global::System.IntPtr arg0);
  public delegate void SwigDelegateModelCheck_ProblemVisitor_6(global::System.IntPtr arg0);
  public delegate void SwigDelegateModelCheck_ProblemVisitor_7(global::System.IntPtr arg0);
  public delegate void SwigDelegateModelCheck_ProblemVisitor_8(global::System.IntPtr arg0);

  /// <summary>
  /// The delegates are held in fields so that those handed to native code stay reachable and are
  /// not collected while the native side can still call them.
  /// </summary>
  private SwigDelegateModelCheck_ProblemVisitor_0 swigDelegate0;
  private SwigDelegateModelCheck_ProblemVisitor_1 swigDelegate1;
  private SwigDelegateModelCheck_ProblemVisitor_2 swigDelegate2;
  private SwigDelegateModelCheck_ProblemVisitor_3 swigDelegate3;
  private SwigDelegateModelCheck_ProblemVisitor_4 swigDelegate4;
  private SwigDelegateModelCheck_ProblemVisitor_5 swigDelegate5;
  private SwigDelegateModelCheck_ProblemVisitor_6 swigDelegate6;
  private SwigDelegateModelCheck_ProblemVisitor_7 swigDelegate7;
  private SwigDelegateModelCheck_ProblemVisitor_8 swigDelegate8;
}

}
