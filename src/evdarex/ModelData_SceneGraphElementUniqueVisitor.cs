/*
 * Wraps a native scene-graph visitor so that managed subclasses can override Apply, VisitEnter and
 * VisitLeave and have native traversal call back into them. The public constructor creates the
 * native object from an ElementVisitor, then SwigDirectorConnect uses reflection to find which
 * methods a subclass overrides and passes one delegate per override to the native side. Native
 * callbacks arrive as raw pointers in the SwigDirectorMethod helpers, which wrap them and call the
 * virtual C# method. The public overrides work the other way and forward managed calls to native
 * entry points.
 */
namespace evdarex {
public class ModelData_SceneGraphElementUniqueVisitor : evdarex.ModelData_SceneGraphElementVisitorDecorator {
  /// <summary>
  /// Pointer to this class's own native object. The base class keeps a separate, upcast pointer to
  /// the same object. HandleRef keeps this wrapper reachable while a native call that received it
  /// is running.
  /// </summary>
  private System.Runtime.InteropServices.HandleRef swigCPtr;
  
  /// <summary>
  /// The base class receives the upcast pointer and the ownership flag, and this class keeps the
  /// original pointer. This constructor does not connect the director, so a wrapper built from an
  /// existing pointer does not route native callbacks to managed overrides.
  /// </summary>
  public ModelData_SceneGraphElementUniqueVisitor(global::System.IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_SceneGraphElementUniqueVisitor_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  public static System.Runtime.InteropServices.HandleRef getCPtr(ModelData_SceneGraphElementUniqueVisitor obj) {
    // A null wrapper becomes a zero handle, so null arguments reach native code as a null pointer.
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    // The lock stops two Dispose calls, such as an explicit one and the finalizer, from both
    // passing the zero check and deleting the native object twice.
    lock(this) {
      if (swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          // The flag is cleared before the delete, so the base Dispose that runs next sees false
          // and will not free the same native object again.
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_SceneGraphElementUniqueVisitor_csharp(swigCPtr);
        }
        // Zeroing the handle makes any later Dispose skip straight to the base call.
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, global::System.IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Creates the native visitor around theRef's pointer and takes ownership of it.
  /// </summary>
  public ModelData_SceneGraphElementUniqueVisitor(evdarex.ModelData_Model.ElementVisitor theRef) : this(EvdaRexCorePINVOKE.new_ModelData_SceneGraphElementUniqueVisitor_csharp(evdarex.ModelData_Model.ElementVisitor.getCPtr(theRef)), true) {
    // Any error the native constructor reported is rethrown here as a managed exception, before
    // the director is connected.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    // This must run after construction, because it needs swigCPtr and the runtime type of the
    // subclass.
    SwigDirectorConnect();
  }

  public override void Apply(evdarex.ModelData_Part thePart) {
    // When a subclass overrides Apply, the explicit native entry is used instead of the virtual
    // one. A base call from that override then reaches this class's native implementation rather
    // than dispatching back into the override.
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes0))
      EvdaRexCorePINVOKE.ModelData_SceneGraphElementUniqueVisitor_ApplySwigExplicitModelData_SceneGraphElementUniqueVisitor(swigCPtr, evdarex.ModelData_Part.getCPtr(thePart));
    else
      EvdaRexCorePINVOKE.ModelData_SceneGraphElementUniqueVisitor_Apply(swigCPtr, evdarex.ModelData_Part.getCPtr(thePart));
  }

  public override bool VisitEnter(evdarex.ModelData_Assembly theAssembly) {
    // The result is whatever the chosen native entry returns, picked by the same rule as Apply.
    // swigMethodTypes1 selects the Assembly overload.
    bool ret = SwigDerivedClassHasMethod("VisitEnter", swigMethodTypes1) ? EvdaRexCorePINVOKE.ModelData_SceneGraphElementUniqueVisitor_VisitEnterSwigExplicitModelData_SceneGraphElementUniqueVisitor__SWIG_0(swigCPtr, evdarex.ModelData_Assembly.getCPtr(theAssembly)) : EvdaRexCorePINVOKE.ModelData_SceneGraphElementUniqueVisitor_VisitEnter__SWIG_0(swigCPtr, evdarex.ModelData_Assembly.getCPtr(theAssembly));
    return ret;
  }

  public override void VisitLeave(evdarex.ModelData_Assembly theAssembly) {
    if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes2))
      EvdaRexCorePINVOKE.ModelData_SceneGraphElementUniqueVisitor_VisitLeaveSwigExplicitModelData_SceneGraphElementUniqueVisitor__SWIG_0(swigCPtr, evdarex.ModelData_Assembly.getCPtr(theAssembly));
    else
      EvdaRexCorePINVOKE.ModelData_SceneGraphElementUniqueVisitor_VisitLeave__SWIG_0(swigCPtr, evdarex.ModelData_Assembly.getCPtr(theAssembly));
  }

  /// <summary>
  /// This is the Instance overload. Its reflection check uses swigMethodTypes3, so overriding only
  /// the Assembly overload does not make it count as overridden.
  /// </summary>
  public override bool VisitEnter(evdarex.ModelData_Instance theInstance) {
    bool ret = SwigDerivedClassHasMethod("VisitEnter", swigMethodTypes3) ? EvdaRexCorePINVOKE.ModelData_SceneGraphElementUniqueVisitor_VisitEnterSwigExplicitModelData_SceneGraphElementUniqueVisitor__SWIG_1(swigCPtr, evdarex.ModelData_Instance.getCPtr(theInstance)) : EvdaRexCorePINVOKE.ModelData_SceneGraphElementUniqueVisitor_VisitEnter__SWIG_1(swigCPtr, evdarex.ModelData_Instance.getCPtr(theInstance));
    return ret;
  }

  public override void VisitLeave(evdarex.ModelData_Instance theInstance) {
    if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes4))
      EvdaRexCorePINVOKE.ModelData_SceneGraphElementUniqueVisitor_VisitLeaveSwigExplicitModelData_SceneGraphElementUniqueVisitor__SWIG_1(swigCPtr, evdarex.ModelData_Instance.getCPtr(theInstance));
    else
      EvdaRexCorePINVOKE.ModelData_SceneGraphElementUniqueVisitor_VisitLeave__SWIG_1(swigCPtr, evdarex.ModelData_Instance.getCPtr(theInstance));
  }

  private void SwigDirectorConnect() {
    // Only overridden methods get a delegate. The others stay null, and the native side receives
    // null for them.
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes0))
      swigDelegate0 = new SwigDelegateModelData_SceneGraphElementUniqueVisitor_0(SwigDirectorMethodApply);
    if (SwigDerivedClassHasMethod("VisitEnter", swigMethodTypes1))
      swigDelegate1 = new SwigDelegateModelData_SceneGraphElementUniqueVisitor_1(SwigDirectorMethodVisitEnter__SWIG_0);
    if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes2))
      swigDelegate2 = new SwigDelegateModelData_SceneGraphElementUniqueVisitor_2(SwigDirectorMethodVisitLeave__SWIG_0);
    if (SwigDerivedClassHasMethod("VisitEnter", swigMethodTypes3))
      swigDelegate3 = new SwigDelegateModelData_SceneGraphElementUniqueVisitor_3(SwigDirectorMethodVisitEnter__SWIG_1);
    if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes4))
      swigDelegate4 = new SwigDelegateModelData_SceneGraphElementUniqueVisitor_4(SwigDirectorMethodVisitLeave__SWIG_1);
    // All five delegates are passed in a fixed order that matches the native connect signature.
    // Reordering them would bind callbacks to the wrong methods.
    EvdaRexCorePINVOKE.ModelData_SceneGraphElementUniqueVisitor_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4);
  }

  private bool SwigDerivedClassHasMethod(string methodName, global::System.Type[] methodTypes) {
    // The parameter-type array picks one overload among those sharing a name, for example Instance
    // rather than Assembly for VisitEnter.
    System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public, null, methodTypes, null);
    // IsSubclassOf returns false for this class itself, so a method declared only here does not
    // count as overridden.
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(ModelData_SceneGraphElementUniqueVisitor));
    return hasDerivedMethod;
  }

  private void SwigDirectorMethodApply(global::System.IntPtr thePart) {
    // A zero pointer from native code becomes null. Otherwise the pointer is wrapped with
    // ownership set to true, and the virtual Apply dispatches to the override.
    Apply((thePart == global::System.IntPtr.Zero) ? null : new evdarex.ModelData_Part(thePart, true));
  }

  private bool SwigDirectorMethodVisitEnter__SWIG_0(global::System.IntPtr theAssembly) {
    return VisitEnter((theAssembly == global::System.IntPtr.Zero) ? null : new evdarex.ModelData_Assembly(theAssembly, true));
  }

  private void SwigDirectorMethodVisitLeave__SWIG_0(global::System.IntPtr theAssembly) {
    VisitLeave((theAssembly == global::System.IntPtr.Zero) ? null : new evdarex.ModelData_Assembly(theAssembly, true));
  }

  private bool SwigDirectorMethodVisitEnter__SWIG_1(global::System.IntPtr theInstance) {
    return VisitEnter((theInstance == global::System.IntPtr.Zero) ? null : new evdarex.ModelData_Instance(theInstance, true));
  }

  private void SwigDirectorMethodVisitLeave__SWIG_1(global::System.IntPtr theInstance) {
    VisitLeave((theInstance == global::System.IntPtr.Zero) ? null : new evdarex.ModelData_Instance(theInstance, true));
  }

  /// <summary>
  /// The signatures take raw pointers and match the order of the director_connect arguments.
  /// </summary>
  public delegate void SwigDelegateModelData_SceneGraphElementUniqueVisitor_0(global::System.IntPtr thePart);
  public delegate bool SwigDelegateModelData_SceneGraphElementUniqueVisitor_1(global::System.IntPtr theAssembly);
  public delegate void SwigDelegateModelData_SceneGraphElementUniqueVisitor_2(global::System.IntPtr theAssembly);
  public delegate bool SwigDelegateModelData_SceneGraphElementUniqueVisitor_3(global::System.IntPtr theInstance);
  public delegate void SwigDelegateModelData_SceneGraphElementUniqueVisitor_4(global::System.IntPtr theInstance);

  /// <summary>
  /// Each array names the parameter type of one overridable overload, indexed the same way as the
  /// delegates.
  /// </summary>
  private static global::System.Type[] swigMethodTypes0 = new global::System.Type[] { typeof(evdarex.ModelData_Part) };
  private static global::System.Type[] swigMethodTypes1 = new global::System.Type[] { typeof(evdarex.ModelData_Assembly) };
  private static global::System.Type[] swigMethodTypes2 = new global::System.Type[] { typeof(evdarex.ModelData_Assembly) };
  private static global::System.Type[] swigMethodTypes3 = new global::System.Type[] { typeof(evdarex.ModelData_Instance) };
  private static global::System.Type[] swigMethodTypes4 = new global::System.Type[] { typeof(evdarex.ModelData_Instance) };
  /// <summary>
  /// The delegates are held in instance fields so they stay reachable for as long as this wrapper
  /// lives, while native code keeps the callbacks made from them.
  /// </summary>
  private SwigDelegateModelData_SceneGraphElementUniqueVisitor_0 swigDelegate0;
  private SwigDelegateModelData_SceneGraphElementUniqueVisitor_1 swigDelegate1;
  private SwigDelegateModelData_SceneGraphElementUniqueVisitor_2 swigDelegate2;
  private SwigDelegateModelData_SceneGraphElementUniqueVisitor_3 swigDelegate3;
  private SwigDelegateModelData_SceneGraphElementUniqueVisitor_4 swigDelegate4;

}

}
