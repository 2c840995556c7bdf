/*
 * Wraps a native drawing-element visitor so that managed subclasses can receive its callbacks.
 * Constructing without arguments creates a native object that this wrapper owns. Reflection then
 * finds which of the nine Apply overloads a subclass declares, and one delegate for each is handed
 * to the native side. Each delegate wraps the incoming pointer in a non-owning managed element and
 * calls the matching Apply. The native pointer lives in a HandleRef, and the ownership flag set at
 * construction decides whether disposal deletes the native object.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public abstract class ModelData_DrawingElementVisitor : IDisposable {
  /// <summary>
  /// True while this wrapper is responsible for deleting the native object. It is cleared before
  /// the delete so disposal deletes only once, and subclass Dispose overrides read and clear it
  /// too.
  /// </summary>
  protected bool swigCMemOwn;
  private HandleRef swigCPtr;
  /// <summary>
  /// Each delegate is held in a field so it stays reachable for as long as this object lives. The
  /// native side keeps only what was marshalled at connect time and does not keep the delegate
  /// itself alive.
  /// </summary>
  private SwigDelegateModelData_DrawingElementVisitor_0 swigDelegate0;
  private SwigDelegateModelData_DrawingElementVisitor_1 swigDelegate1;
  private SwigDelegateModelData_DrawingElementVisitor_2 swigDelegate2;
  private SwigDelegateModelData_DrawingElementVisitor_3 swigDelegate3;
  private SwigDelegateModelData_DrawingElementVisitor_4 swigDelegate4;
  private SwigDelegateModelData_DrawingElementVisitor_5 swigDelegate5;
  private SwigDelegateModelData_DrawingElementVisitor_6 swigDelegate6;
  private SwigDelegateModelData_DrawingElementVisitor_7 swigDelegate7;
  private SwigDelegateModelData_DrawingElementVisitor_8 swigDelegate8;

  /// <summary>
  /// Wraps an existing native pointer without connecting callbacks; cMemoryOwn decides whether
  /// Dispose deletes it.
  /// </summary>
  public ModelData_DrawingElementVisitor(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_DrawingElementVisitor obj) {
    // A null wrapper maps to a zero handle, so native calls receive a null pointer instead of
    // failing on a null reference.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// On the finalizer path disposing is false, but the native delete still runs if this wrapper
  /// owns the object.
  /// </summary>
  ~ModelData_DrawingElementVisitor() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    // Suppressing finalization skips the finalizer, which would find a zero handle and do nothing
    // anyway.
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Locks on this object so concurrent calls see a consistent handle. After the first run the
  /// handle is zero, so repeated calls do nothing. The handle is cleared even when not owned, so
  /// getCPtr returns zero afterwards.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_DrawingElementVisitor_csharp(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Creates the native object with ownership and then connects callbacks. Only this constructor
  /// connects, so wrappers built from an existing pointer receive no callbacks.
  /// </summary>
  public ModelData_DrawingElementVisitor() : this(EvdaRexCorePINVOKE.new_ModelData_DrawingElementVisitor_csharp(), true) {
    SwigDirectorConnect();
  }

  /// <summary>
  /// All nine Apply overloads are abstract, so any concrete subclass declares an override of each
  /// somewhere below this class. Every check here therefore succeeds and all nine delegates are
  /// set.
  /// </summary>
  private void SwigDirectorConnect() {
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes0))
      swigDelegate0 = new SwigDelegateModelData_DrawingElementVisitor_0(SwigDirectorMethodApply__SWIG_0);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes1))
      swigDelegate1 = new SwigDelegateModelData_DrawingElementVisitor_1(SwigDirectorMethodApply__SWIG_1);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes2))
      swigDelegate2 = new SwigDelegateModelData_DrawingElementVisitor_2(SwigDirectorMethodApply__SWIG_2);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes3))
      swigDelegate3 = new SwigDelegateModelData_DrawingElementVisitor_3(SwigDirectorMethodApply__SWIG_3);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes4))
      swigDelegate4 = new SwigDelegateModelData_DrawingElementVisitor_4(SwigDirectorMethodApply__SWIG_4);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes5))
      swigDelegate5 = new SwigDelegateModelData_DrawingElementVisitor_5(SwigDirectorMethodApply__SWIG_5);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes6))
      swigDelegate6 = new SwigDelegateModelData_DrawingElementVisitor_6(SwigDirectorMethodApply__SWIG_6);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes7))
      swigDelegate7 = new SwigDelegateModelData_DrawingElementVisitor_7(SwigDirectorMethodApply__SWIG_7);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes8))
      swigDelegate8 = new SwigDelegateModelData_DrawingElementVisitor_8(SwigDirectorMethodApply__SWIG_8);
    // Delegates are passed in index order 0 to 8. That order must match the swigMethodTypes arrays
    // and the SwigDirectorMethodApply wrappers with the same index.
    EvdaRexCorePINVOKE.ModelData_DrawingElementVisitor_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7, swigDelegate8);
  }

  /// <summary>
  /// Looks up the overload whose single parameter type matches exactly, including non-public
  /// instance methods. It then reports whether the declaring type lies strictly below this class,
  /// since IsSubclassOf is false for the class itself.
  /// </summary>
  private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
    System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(ModelData_DrawingElementVisitor));
    return hasDerivedMethod;
  }

  /// <summary>
  /// Called from native code. The element wrapper is created with ownership false, so disposing or
  /// finalizing it leaves the native element undeleted.
  /// </summary>
  private void SwigDirectorMethodApply__SWIG_0(IntPtr theElement) {
    Apply(new ModelData_DrawingAngularDimension(theElement, false));
  }

  private void SwigDirectorMethodApply__SWIG_1(IntPtr theElement) {
    Apply(new ModelData_DrawingCurveSet(theElement, false));
  }

  private void SwigDirectorMethodApply__SWIG_2(IntPtr theElement) {
    Apply(new ModelData_DrawingDiametricDimension(theElement, false));
  }

  private void SwigDirectorMethodApply__SWIG_3(IntPtr theElement) {
    Apply(new ModelData_DrawingHatch(theElement, false));
  }

  private void SwigDirectorMethodApply__SWIG_4(IntPtr theElement) {
    Apply(new ModelData_DrawingLinearDimension(theElement, false));
  }

  private void SwigDirectorMethodApply__SWIG_5(IntPtr theElement) {
    Apply(new ModelData_DrawingPiecewiseContour(theElement, false));
  }

  private void SwigDirectorMethodApply__SWIG_6(IntPtr theElement) {
    Apply(new ModelData_DrawingPointSet(theElement, false));
  }

  private void SwigDirectorMethodApply__SWIG_7(IntPtr theElement) {
    Apply(new ModelData_DrawingRadialDimension(theElement, false));
  }

  private void SwigDirectorMethodApply__SWIG_8(IntPtr theElement) {
    Apply(new ModelData_DrawingText(theElement, false));
  }

  /// <summary>
  /// Parameter lists for GetMethod. Entry k pairs with delegate k and with the Apply overload that
  /// SwigDirectorMethodApply__SWIG_k calls.
  /// </summary>
  private static Type[] swigMethodTypes0 = new Type[] { typeof(ModelData_DrawingAngularDimension) };
  private static Type[] swigMethodTypes1 = new Type[] { typeof(ModelData_DrawingCurveSet) };
  private static Type[] swigMethodTypes2 = new Type[] { typeof(ModelData_DrawingDiametricDimension) };
  private static Type[] swigMethodTypes3 = new Type[] { typeof(ModelData_DrawingHatch) };
  private static Type[] swigMethodTypes4 = new Type[] { typeof(ModelData_DrawingLinearDimension) };
  private static Type[] swigMethodTypes5 = new Type[] { typeof(ModelData_DrawingPiecewiseContour) };
  private static Type[] swigMethodTypes6 = new Type[] { typeof(ModelData_DrawingPointSet) };
  private static Type[] swigMethodTypes7 = new Type[] { typeof(ModelData_DrawingRadialDimension) };
  private static Type[] swigMethodTypes8 = new Type[] { typeof(ModelData_DrawingText) };
  /// <summary>
  /// Each delegate type takes the raw native element pointer, and the wrapper method chooses which
  /// managed element type to build from it.
  /// </summary>
  public delegate void SwigDelegateModelData_DrawingElementVisitor_0(IntPtr theElement);
  public delegate void SwigDelegateModelData_DrawingElementVisitor_1(IntPtr theElement);
  public delegate void SwigDelegateModelData_DrawingElementVisitor_2(IntPtr theElement);
  public delegate void SwigDelegateModelData_DrawingElementVisitor_3(IntPtr theElement);
  public delegate void SwigDelegateModelData_DrawingElementVisitor_4(IntPtr theElement);
  public delegate void SwigDelegateModelData_DrawingElementVisitor_5(IntPtr theElement);
  public delegate void SwigDelegateModelData_DrawingElementVisitor_6(IntPtr theElement);
  public delegate void SwigDelegateModelData_DrawingElementVisitor_7(IntPtr theElement);
  public delegate void SwigDelegateModelData_DrawingElementVisitor_8(IntPtr theElement);

  /// <summary>
  /// Subclasses handle each element type here. The overload is chosen by the managed element type,
  /// both for direct calls and for callbacks arriving from native code.
  /// </summary>
  public abstract void Apply(ModelData_DrawingAngularDimension theElement);
  public abstract void Apply(ModelData_DrawingCurveSet theElement);
  public abstract void Apply(ModelData_DrawingDiametricDimension theElement);
  public abstract void Apply(ModelData_DrawingHatch theElement);
  public abstract void Apply(ModelData_DrawingLinearDimension theElement);
  public abstract void Apply(ModelData_DrawingPiecewiseContour theElement);
  public abstract void Apply(ModelData_DrawingPointSet theElement);
  public abstract void Apply(ModelData_DrawingRadialDimension theElement);
  public abstract void Apply(ModelData_DrawingText theElement);
}

}
