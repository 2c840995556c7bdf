/*
 * Provides a concrete visitor over the same nine drawing-element types whose Apply overloads
 * forward to native implementations, so a subclass may override only the overloads it needs.
 * Construction keeps two pointers: the derived native pointer here and an upcast one handed to the
 * base wrapper. Each Apply asks reflection whether a class below this one overrides that overload,
 * and picks one of two native entry points accordingly. It then rethrows any exception left
 * pending by the native call. Callback wiring mirrors the base class but measures from this class,
 * so a plain instance connects no callbacks.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_DrawingElementVoidVisitor : ModelData_DrawingElementVisitor {
  /// <summary>
  /// This is separate from the base field of the same name. This one holds the pointer typed as
  /// this class, while the base holds the upcast pointer to the same native object.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// Kept as fields so the marshalled delegates stay reachable for the object's lifetime. Each
  /// stays null for overloads that no further subclass overrides.
  /// </summary>
  private SwigDelegateModelData_DrawingElementVoidVisitor_0 swigDelegate0;
  private SwigDelegateModelData_DrawingElementVoidVisitor_1 swigDelegate1;
  private SwigDelegateModelData_DrawingElementVoidVisitor_2 swigDelegate2;
  private SwigDelegateModelData_DrawingElementVoidVisitor_3 swigDelegate3;
  private SwigDelegateModelData_DrawingElementVoidVisitor_4 swigDelegate4;
  private SwigDelegateModelData_DrawingElementVoidVisitor_5 swigDelegate5;
  private SwigDelegateModelData_DrawingElementVoidVisitor_6 swigDelegate6;
  private SwigDelegateModelData_DrawingElementVoidVisitor_7 swigDelegate7;
  private SwigDelegateModelData_DrawingElementVoidVisitor_8 swigDelegate8;

  /// <summary>
  /// The pointer is upcast before it goes to base, so that base-typed native calls receive the
  /// right address. base(IntPtr,bool) does not connect callbacks, so only this class's
  /// SwigDirectorConnect runs.
  /// </summary>
  public ModelData_DrawingElementVoidVisitor(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_DrawingElementVoidVisitor obj) {
    // A null wrapper maps to a zero handle, as in the base class.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// While owned, this deletes through this type's native delete and clears swigCMemOwn before
  /// calling base.Dispose. The base then sees no ownership and only zeroes its own handle. For
  /// example, disposing an owned wrapper deletes once here, sets the flag false, and the base skips
  /// its delete.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_DrawingElementVoidVisitor_csharp(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// If a class below this one overrides this overload, the call reaches here through that
  /// override's base.Apply or a direct call to this implementation, and the explicit native entry
  /// is used; otherwise the plain native Apply is called. For example, a subclass overriding only
  /// the hatch overload takes the explicit entry there and the plain entry in the other eight.
  /// </summary>
  public override void Apply(ModelData_DrawingAngularDimension arg0) {
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes0))
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_0(swigCPtr, ModelData_DrawingAngularDimension.getCPtr(arg0));
    else
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_Apply__SWIG_0(swigCPtr, ModelData_DrawingAngularDimension.getCPtr(arg0));
    // Rethrows any exception the native call left pending, so the failure reaches the managed
    // caller immediately after the call.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Same dispatch as the angular-dimension overload, using index 1 for curve sets.
  /// </summary>
  public override void Apply(ModelData_DrawingCurveSet arg0) {
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes1))
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_1(swigCPtr, ModelData_DrawingCurveSet.getCPtr(arg0));
    else
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_Apply__SWIG_1(swigCPtr, ModelData_DrawingCurveSet.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public override void Apply(ModelData_DrawingDiametricDimension arg0) {
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes2))
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_2(swigCPtr, ModelData_DrawingDiametricDimension.getCPtr(arg0));
    else
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_Apply__SWIG_2(swigCPtr, ModelData_DrawingDiametricDimension.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public override void Apply(ModelData_DrawingHatch arg0) {
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes3))
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_3(swigCPtr, ModelData_DrawingHatch.getCPtr(arg0));
    else
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_Apply__SWIG_3(swigCPtr, ModelData_DrawingHatch.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Same dispatch using index 4; the index must match the swigMethodTypes entry for linear
  /// dimensions.
  /// </summary>
  public override void Apply(ModelData_DrawingLinearDimension arg0) {
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes4))
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_4(swigCPtr, ModelData_DrawingLinearDimension.getCPtr(arg0));
    else
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_Apply__SWIG_4(swigCPtr, ModelData_DrawingLinearDimension.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public override void Apply(ModelData_DrawingPiecewiseContour arg0) {
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes5))
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_5(swigCPtr, ModelData_DrawingPiecewiseContour.getCPtr(arg0));
    else
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_Apply__SWIG_5(swigCPtr, ModelData_DrawingPiecewiseContour.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public override void Apply(ModelData_DrawingPointSet arg0) {
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes6))
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_6(swigCPtr, ModelData_DrawingPointSet.getCPtr(arg0));
    else
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_Apply__SWIG_6(swigCPtr, ModelData_DrawingPointSet.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public override void Apply(ModelData_DrawingRadialDimension arg0) {
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes7))
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_7(swigCPtr, ModelData_DrawingRadialDimension.getCPtr(arg0));
    else
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_Apply__SWIG_7(swigCPtr, ModelData_DrawingRadialDimension.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Same dispatch using index 8, the last slot, for text elements.
  /// </summary>
  public override void Apply(ModelData_DrawingText arg0) {
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes8))
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_ApplySwigExplicitModelData_DrawingElementVoidVisitor__SWIG_8(swigCPtr, ModelData_DrawingText.getCPtr(arg0));
    else
      EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_Apply__SWIG_8(swigCPtr, ModelData_DrawingText.getCPtr(arg0));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Creates and owns a native object of this type. The chained constructor hands the upcast
  /// pointer to base with ownership true, and callbacks are connected afterwards.
  /// </summary>
  public ModelData_DrawingElementVoidVisitor() : this(EvdaRexCorePINVOKE.new_ModelData_DrawingElementVoidVisitor_csharp(), true) {
    SwigDirectorConnect();
  }

  /// <summary>
  /// On a direct instance of this class, each lookup finds this class as the declaring type,
  /// IsSubclassOf returns false, and all nine delegates stay null. A subclass overriding only the
  /// point-set overload sets only swigDelegate6.
  /// </summary>
  private void SwigDirectorConnect() {
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes0))
      swigDelegate0 = new SwigDelegateModelData_DrawingElementVoidVisitor_0(SwigDirectorMethodApply__SWIG_0);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes1))
      swigDelegate1 = new SwigDelegateModelData_DrawingElementVoidVisitor_1(SwigDirectorMethodApply__SWIG_1);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes2))
      swigDelegate2 = new SwigDelegateModelData_DrawingElementVoidVisitor_2(SwigDirectorMethodApply__SWIG_2);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes3))
      swigDelegate3 = new SwigDelegateModelData_DrawingElementVoidVisitor_3(SwigDirectorMethodApply__SWIG_3);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes4))
      swigDelegate4 = new SwigDelegateModelData_DrawingElementVoidVisitor_4(SwigDirectorMethodApply__SWIG_4);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes5))
      swigDelegate5 = new SwigDelegateModelData_DrawingElementVoidVisitor_5(SwigDirectorMethodApply__SWIG_5);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes6))
      swigDelegate6 = new SwigDelegateModelData_DrawingElementVoidVisitor_6(SwigDirectorMethodApply__SWIG_6);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes7))
      swigDelegate7 = new SwigDelegateModelData_DrawingElementVoidVisitor_7(SwigDirectorMethodApply__SWIG_7);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes8))
      swigDelegate8 = new SwigDelegateModelData_DrawingElementVoidVisitor_8(SwigDirectorMethodApply__SWIG_8);
    // Connects through this type's pointer, not the base's upcast pointer. The argument order 0 to
    // 8 must match the swigMethodTypes indices and the wrapper methods.
    EvdaRexCorePINVOKE.ModelData_DrawingElementVoidVisitor_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7, swigDelegate8);
  }

  /// <summary>
  /// Same lookup as the base, but measured against this class, so overrides declared here do not
  /// count and only those in further subclasses do.
  /// </summary>
  private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
    System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(ModelData_DrawingElementVoidVisitor));
    return hasDerivedMethod;
  }

  /// <summary>
  /// Native callback target. It wraps the element without ownership and calls Apply virtually,
  /// which reaches the subclass override because this delegate exists only when such an override is
  /// declared.
  /// </summary>
  private void SwigDirectorMethodApply__SWIG_0(IntPtr arg0) {
    Apply(new ModelData_DrawingAngularDimension(arg0, false));
  }

  private void SwigDirectorMethodApply__SWIG_1(IntPtr arg0) {
    Apply(new ModelData_DrawingCurveSet(arg0, false));
  }

  private void SwigDirectorMethodApply__SWIG_2(IntPtr arg0) {
    Apply(new ModelData_DrawingDiametricDimension(arg0, false));
  }

  private void SwigDirectorMethodApply__SWIG_3(IntPtr arg0) {
    Apply(new ModelData_DrawingHatch(arg0, false));
  }

  private void SwigDirectorMethodApply__SWIG_4(IntPtr arg0) {
    Apply(new ModelData_DrawingLinearDimension(arg0, false));
  }

  private void SwigDirectorMethodApply__SWIG_5(IntPtr arg0) {
    Apply(new ModelData_DrawingPiecewiseContour(arg0, false));
  }

  private void SwigDirectorMethodApply__SWIG_6(IntPtr arg0) {
    Apply(new ModelData_DrawingPointSet(arg0, false));
  }

  private void SwigDirectorMethodApply__SWIG_7(IntPtr arg0) {
    Apply(new ModelData_DrawingRadialDimension(arg0, false));
  }

  private void SwigDirectorMethodApply__SWIG_8(IntPtr arg0) {
    Apply(new ModelData_DrawingText(arg0, false));
  }

  /// <summary>
  /// These arrays drive both the callback wiring and the choice between explicit and plain entries
  /// in each Apply.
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
  /// Raw-pointer signatures for native callbacks; they are separate types from the base class's
  /// delegates, though identical in shape.
  /// </summary>
  public delegate void SwigDelegateModelData_DrawingElementVoidVisitor_0(IntPtr arg0);
  public delegate void SwigDelegateModelData_DrawingElementVoidVisitor_1(IntPtr arg0);
  public delegate void SwigDelegateModelData_DrawingElementVoidVisitor_2(IntPtr arg0);
  public delegate void SwigDelegateModelData_DrawingElementVoidVisitor_3(IntPtr arg0);
  public delegate void SwigDelegateModelData_DrawingElementVoidVisitor_4(IntPtr arg0);
  public delegate void SwigDelegateModelData_DrawingElementVoidVisitor_5(IntPtr arg0);
  public delegate void SwigDelegateModelData_DrawingElementVoidVisitor_6(IntPtr arg0);
  public delegate void SwigDelegateModelData_DrawingElementVoidVisitor_7(IntPtr arg0);
  public delegate void SwigDelegateModelData_DrawingElementVoidVisitor_8(IntPtr arg0);
}

}
