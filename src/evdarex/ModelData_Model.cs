/*
 * Wraps a native model object and its nested visitor and iterator types for .NET, forwarding each
 * call through EvdaRexCorePINVOKE with the native pointer held in a HandleRef. Each wrapper pairs
 * that pointer with an ownership flag, and Dispose or the finalizer releases it at most once.
 * Visitor classes work in the other direction: their parameterless constructors create a native
 * counterpart and register delegates, so native traversal can call back into C# overrides. Layer
 * traversal runs natively, while element traversal for ElementVisitor runs in managed code by
 * pairing ElementIterator's HasNext and Next with each element's Accept. Calls that can fail
 * natively are followed by a check that rethrows any pending exception.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Model : IDisposable {
  /// <summary>
  /// Native pointer wrapped with this object as the HandleRef wrapper, which keeps the wrapper
  /// reachable for the duration of each P/Invoke call that receives it.
  /// </summary>
  private HandleRef swigCPtr;
  /// <summary>
  /// True when this wrapper must delete the native object; Dispose clears it before deleting, so
  /// the delete runs at most once.
  /// </summary>
  protected bool swigCMemOwn;

  /// <summary>
  /// Adopts an existing native pointer without any native call; cMemoryOwn decides whether this
  /// wrapper later deletes it.
  /// </summary>
  public ModelData_Model(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Lets other wrappers pass a model to native calls; a null model becomes a zero handle, so the
  /// native side receives a null pointer.
  /// </summary>
  public static HandleRef getCPtr(ModelData_Model obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Finalizer path: runs only if Dispose was never called, since Dispose suppresses finalization.
  /// </summary>
  ~ModelData_Model() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    // Stops the finalizer from repeating the release after an explicit Dispose.
    System.GC.SuppressFinalize(this);
  }

  /// <summary>
  /// Releases the native object at most once under a lock on this wrapper. Example: the first call
  /// on an owning wrapper deletes and zeroes the handle; a second call sees a zero handle and does
  /// nothing. A non-owning wrapper only zeroes its handle. The disposing flag is not consulted.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Model(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Creates a new owned native model with the given name; the pending check runs after
  /// construction, so a native failure surfaces as an exception from this constructor.
  /// </summary>
  public ModelData_Model(Base_UTF16String theName) : this(EvdaRexCorePINVOKE.new_ModelData_Model__SWIG_0(Base_UTF16String.getCPtr(theName)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Creates a new owned native model through the parameterless native constructor.
  /// </summary>
  public ModelData_Model() : this(EvdaRexCorePINVOKE.new_ModelData_Model__SWIG_1(), true) {
  }

  /// <summary>
  /// Merges theSrcModel into this model on the native side; a null theProgressStatus is passed as a
  /// zero pointer. The one-argument overload below uses a separate native entry that takes no
  /// progress status.
  /// </summary>
  public void Merge(ModelData_Model theSrcModel, Base_ProgressStatus theProgressStatus) {
    EvdaRexCorePINVOKE.ModelData_Model_Merge__SWIG_0(swigCPtr, ModelData_Model.getCPtr(theSrcModel), Base_ProgressStatus.getCPtr(theProgressStatus));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Merge(ModelData_Model theSrcModel) {
    EvdaRexCorePINVOKE.ModelData_Model_Merge__SWIG_1(swigCPtr, ModelData_Model.getCPtr(theSrcModel));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// A null theName is passed as a zero pointer; native errors come back as a thrown exception.
  /// </summary>
  public void SetName(Base_UTF16String theName) {
    EvdaRexCorePINVOKE.ModelData_Model_SetName(swigCPtr, Base_UTF16String.getCPtr(theName));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Returns a new wrapper flagged as owner of the returned pointer; a zero pointer is still
  /// wrapped rather than turned into null.
  /// </summary>
  public Base_UTF16String Name() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Model_Name(swigCPtr);
    return new Base_UTF16String(cPtr, true);
  }

  /// <summary>
  /// Opens theFileName into this model, passing theToAppend straight through. The result is the
  /// native success flag, while native errors stored as pending exceptions are thrown instead of
  /// returned. The shorter overloads below use separate native entries.
  /// </summary>
  public bool Open(Base_UTF16String theFileName, bool theToAppend, Base_ProgressStatus theProgressStatus) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Model_Open__SWIG_0(swigCPtr, Base_UTF16String.getCPtr(theFileName), theToAppend, Base_ProgressStatus.getCPtr(theProgressStatus));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool Open(Base_UTF16String theFileName, bool theToAppend) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Model_Open__SWIG_1(swigCPtr, Base_UTF16String.getCPtr(theFileName), theToAppend);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool Open(Base_UTF16String theFileName) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Model_Open__SWIG_2(swigCPtr, Base_UTF16String.getCPtr(theFileName));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Saves with progress reporting but without a writer parameters argument; the Save overloads
  /// differ only in which arguments reach the native side.
  /// </summary>
  public bool Save(Base_UTF16String theFileName, Base_ProgressStatus theProgressStatus) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Model_Save__SWIG_0(swigCPtr, Base_UTF16String.getCPtr(theFileName), Base_ProgressStatus.getCPtr(theProgressStatus));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  /// <summary>
  /// Full overload with writer parameters and progress; null arguments are passed as zero pointers.
  /// </summary>
  public bool Save(Base_UTF16String theFileName, ModelData_WriterParameters theParameters, Base_ProgressStatus theProgressStatus) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Model_Save__SWIG_1(swigCPtr, Base_UTF16String.getCPtr(theFileName), ModelData_WriterParameters.getCPtr(theParameters), Base_ProgressStatus.getCPtr(theProgressStatus));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool Save(Base_UTF16String theFileName, ModelData_WriterParameters theParameters) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Model_Save__SWIG_2(swigCPtr, Base_UTF16String.getCPtr(theFileName), ModelData_WriterParameters.getCPtr(theParameters));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public void Clear() {
    EvdaRexCorePINVOKE.ModelData_Model_Clear(swigCPtr);
  }

  public bool IsEmpty() {
    bool ret = EvdaRexCorePINVOKE.ModelData_Model_IsEmpty(swigCPtr);
    return ret;
  }

  public void AssignUuids() {
    EvdaRexCorePINVOKE.ModelData_Model_AssignUuids(swigCPtr);
  }

  /// <summary>
  /// The native call returns a pointer that is wrapped as a new owning element, or null when it is
  /// zero.
  /// </summary>
  public ModelData_SceneGraphElement AddRoot(ModelData_SceneGraphElement theElement) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Model_AddRoot(swigCPtr, ModelData_SceneGraphElement.getCPtr(theElement));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_SceneGraphElement(cPtr, true);
  }

  /// <summary>
  /// Returns the native result for removing theElement from the roots.
  /// </summary>
  public bool RemoveRoot(ModelData_SceneGraphElement theElement) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Model_RemoveRoot(swigCPtr, ModelData_SceneGraphElement.getCPtr(theElement));
    return ret;
  }

  /// <summary>
  /// The count comes back from the native side as an unsigned 32-bit value.
  /// </summary>
  public uint NumberOfRoots() {
    uint ret = EvdaRexCorePINVOKE.ModelData_Model_NumberOfRoots(swigCPtr);
    return ret;
  }

  /// <summary>
  /// A null drawing is passed as a zero pointer.
  /// </summary>
  public void SetDrawing(ModelData_Drawing theDrawing) {
    EvdaRexCorePINVOKE.ModelData_Model_SetDrawing(swigCPtr, ModelData_Drawing.getCPtr(theDrawing));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Wraps the returned pointer as an owning ModelData_Drawing with no zero check, unlike
  /// Properties below, which returns null for a zero pointer.
  /// </summary>
  public ModelData_Drawing Drawing() {
    ModelData_Drawing ret = new ModelData_Drawing(EvdaRexCorePINVOKE.ModelData_Model_Drawing(swigCPtr), true);
    return ret;
  }

  /// <summary>
  /// A null theLayer is passed as a zero pointer.
  /// </summary>
  public void AddLayer(ModelData_Layer theLayer) {
    EvdaRexCorePINVOKE.ModelData_Model_AddLayer(swigCPtr, ModelData_Layer.getCPtr(theLayer));
  }

  /// <summary>
  /// Layer traversal runs entirely on the native side, which calls back into the visitor's Apply
  /// override through the delegate registered when the visitor was constructed.
  /// </summary>
  public void Accept(ModelData_Model.LayerVisitor theVisitor) {
    EvdaRexCorePINVOKE.ModelData_Model_Accept(swigCPtr, ModelData_Model.LayerVisitor.getCPtr(theVisitor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void AddProperties(ModelData_PropertyTable theProperties) {
    EvdaRexCorePINVOKE.ModelData_Model_AddProperties(swigCPtr, ModelData_PropertyTable.getCPtr(theProperties));
  }

  /// <summary>
  /// Returns null when the native model reports no property table.
  /// </summary>
  public ModelData_PropertyTable Properties() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Model_Properties(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_PropertyTable(cPtr, true);
  }

  /// <summary>
  /// Walks the elements in managed code: an ElementIterator built from this model yields elements
  /// while HasNext is true, and each element's own Accept receives the visitor. The GCHandle keeps
  /// this model reachable throughout the walk and is freed after the loop.
  /// </summary>
  public void Accept(ModelData_Model.ElementVisitor theVisitor) {
    GCHandle handle = GCHandle.Alloc(this);
    ModelData_Model.ElementIterator iterator = new ModelData_Model.ElementIterator(this);
    while (iterator.HasNext()) {
      iterator.Next().Accept(theVisitor);
    }
    handle.Free();
  }

  /// <summary>
  /// Supplies a freshly constructed ModelData_WriterParameters, so the call goes to the
  /// two-argument native save without progress reporting.
  /// </summary>
  public bool Save(Base_UTF16String theFileName) {
    ModelData_WriterParameters parameters = new ModelData_WriterParameters();
    return Save(theFileName, parameters);
  }

  /// <summary>
  /// Base visitor whose abstract Apply, VisitEnter and VisitLeave methods are the callbacks that
  /// native traversal invokes for parts, assemblies and instances.
  /// </summary>
  public abstract class ElementVisitor : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;
    /// <summary>
    /// Delegates handed to native code; holding them in fields keeps them from being collected
    /// while native code may still call them. Each stays null unless the runtime type overrides the
    /// matching method.
    /// </summary>
    private SwigDelegateElementVisitor_0 swigDelegate0;
    private SwigDelegateElementVisitor_1 swigDelegate1;
    private SwigDelegateElementVisitor_2 swigDelegate2;
    private SwigDelegateElementVisitor_3 swigDelegate3;
    private SwigDelegateElementVisitor_4 swigDelegate4;

    /// <summary>
    /// Adopts an existing pointer and registers no callbacks; only the parameterless constructor
    /// connects the delegates.
    /// </summary>
    public ElementVisitor(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_Model.ElementVisitor obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~ElementVisitor() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Same single-release pattern as the model, deleting through the visitor's own native
    /// destructor entry.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_Model_ElementVisitor_csharp(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    /// <summary>
    /// Creates the native counterpart owned by this wrapper, then connects delegates so that native
    /// calls reach the C# overrides.
    /// </summary>
    public ElementVisitor() : this(EvdaRexCorePINVOKE.new_ModelData_Model_ElementVisitor_csharp(), true) {
      SwigDirectorConnect();
    }

    /// <summary>
    /// For each of the five callbacks, a delegate is created only when the runtime type overrides
    /// that exact overload, and the others are passed as null. The VisitEnter and VisitLeave checks
    /// are told apart by their parameter type arrays. All five delegates go to native code in one
    /// call.
    /// </summary>
    private void SwigDirectorConnect() {
      if (SwigDerivedClassHasMethod("Apply", swigMethodTypes0))
        swigDelegate0 = new SwigDelegateElementVisitor_0(SwigDirectorMethodApply);
      if (SwigDerivedClassHasMethod("VisitEnter", swigMethodTypes1))
        swigDelegate1 = new SwigDelegateElementVisitor_1(SwigDirectorMethodVisitEnter__SWIG_0);
      if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes2))
        swigDelegate2 = new SwigDelegateElementVisitor_2(SwigDirectorMethodVisitLeave__SWIG_0);
      if (SwigDerivedClassHasMethod("VisitEnter", swigMethodTypes3))
        swigDelegate3 = new SwigDelegateElementVisitor_3(SwigDirectorMethodVisitEnter__SWIG_1);
      if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes4))
        swigDelegate4 = new SwigDelegateElementVisitor_4(SwigDirectorMethodVisitLeave__SWIG_1);
      EvdaRexCorePINVOKE.ModelData_Model_ElementVisitor_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4);
    }

    /// <summary>
    /// Looks up methodName with exact parameter types among public and non-public instance methods
    /// of the runtime type, then reports whether the declaring type lies strictly below
    /// ElementVisitor. Example: a subclass overriding Apply(ModelData_Part) is the declaring type,
    /// so the result is true; IsSubclassOf is false for ElementVisitor itself.
    /// </summary>
    private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
      System.Reflection.MethodInfo methodInfo = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
      bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(ModelData_Model.ElementVisitor));
      return hasDerivedMethod;
    }

    /// <summary>
    /// Native entry for Apply: a zero pointer becomes null and any other pointer becomes a new
    /// owning ModelData_Part, then the C# override runs.
    /// </summary>
    private void SwigDirectorMethodApply(IntPtr thePart) {
      Apply((thePart == IntPtr.Zero) ? null : new ModelData_Part(thePart, true));
    }

    /// <summary>
    /// Hands the boolean returned by the VisitEnter override back to the native caller.
    /// </summary>
    private bool SwigDirectorMethodVisitEnter__SWIG_0(IntPtr theAssembly) {
      return VisitEnter((theAssembly == IntPtr.Zero) ? null : new ModelData_Assembly(theAssembly, true));
    }

    private void SwigDirectorMethodVisitLeave__SWIG_0(IntPtr theAssembly) {
      VisitLeave((theAssembly == IntPtr.Zero) ? null : new ModelData_Assembly(theAssembly, true));
    }

    private bool SwigDirectorMethodVisitEnter__SWIG_1(IntPtr theInstance) {
      return VisitEnter((theInstance == IntPtr.Zero) ? null : new ModelData_Instance(theInstance, true));
    }

    private void SwigDirectorMethodVisitLeave__SWIG_1(IntPtr theInstance) {
      VisitLeave((theInstance == IntPtr.Zero) ? null : new ModelData_Instance(theInstance, true));
    }

    /// <summary>
    /// Each type array selects a single overload in SwigDerivedClassHasMethod, and each delegate
    /// type gives the native-facing signature with a raw pointer.
    /// </summary>
    private static Type[] swigMethodTypes0 = new Type[] { typeof(ModelData_Part) };
    public delegate void SwigDelegateElementVisitor_0(IntPtr thePart);
    public abstract void Apply(ModelData_Part thePart);

    private static Type[] swigMethodTypes1 = new Type[] { typeof(ModelData_Assembly) };
    public delegate bool SwigDelegateElementVisitor_1(IntPtr theAssembly);
    public abstract bool VisitEnter(ModelData_Assembly theAssembly);

    private static Type[] swigMethodTypes2 = new Type[] { typeof(ModelData_Assembly) };
    public delegate void SwigDelegateElementVisitor_2(IntPtr theAssembly);
    public abstract void VisitLeave(ModelData_Assembly theAssembly);

    private static Type[] swigMethodTypes3 = new Type[] { typeof(ModelData_Instance) };
    public delegate bool SwigDelegateElementVisitor_3(IntPtr theInstance);
    public abstract bool VisitEnter(ModelData_Instance theInstance);

    private static Type[] swigMethodTypes4 = new Type[] { typeof(ModelData_Instance) };
    public delegate void SwigDelegateElementVisitor_4(IntPtr theInstance);
    public abstract void VisitLeave(ModelData_Instance theInstance);
  }

  /// <summary>
  /// Concrete visitor whose five methods run the native implementation; subclasses may override any
  /// subset of them.
  /// </summary>
  public class VoidElementVisitor : ModelData_Model.ElementVisitor {
    /// <summary>
    /// Pointer to the derived native type, kept apart from the upcast pointer held by the base
    /// class.
    /// </summary>
    private HandleRef swigCPtr;
    private SwigDelegateVoidElementVisitor_0 swigDelegate0;
    private SwigDelegateVoidElementVisitor_1 swigDelegate1;
    private SwigDelegateVoidElementVisitor_2 swigDelegate2;
    private SwigDelegateVoidElementVisitor_3 swigDelegate3;
    private SwigDelegateVoidElementVisitor_4 swigDelegate4;

    /// <summary>
    /// The base receives the pointer converted to the base native type by the upcast call, while
    /// this class keeps the original pointer for its own native calls.
    /// </summary>
    public VoidElementVisitor(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Model_VoidElementVisitor_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_Model.VoidElementVisitor obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    /// <summary>
    /// Deletes through this class's native entry and clears the shared ownership flag first, so
    /// base.Dispose then only zeroes its own handle. Example: for an owning wrapper, Dispose()
    /// deletes once here, and the base sees swigCMemOwn false and skips its delete.
    /// </summary>
    protected override void Dispose(bool disposing) {
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_Model_VoidElementVisitor_csharp(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Chooses the native entry by whether a subclass overrides Apply. When one does, base.Apply
    /// called from that override goes to the explicit entry, which runs the native implementation
    /// instead of dispatching back through the registered delegate into the override. Without an
    /// override, the ordinary entry is used.
    /// </summary>
    public override void Apply(ModelData_Part thePart) {
      if (SwigDerivedClassHasMethod("Apply", swigMethodTypes0)) EvdaRexCorePINVOKE.ModelData_Model_VoidElementVisitor_ApplySwigExplicitVoidElementVisitor(swigCPtr, ModelData_Part.getCPtr(thePart)); else EvdaRexCorePINVOKE.ModelData_Model_VoidElementVisitor_Apply(swigCPtr, ModelData_Part.getCPtr(thePart));
    }

    /// <summary>
    /// Same selection as Apply, returning the boolean from the chosen native entry.
    /// </summary>
    public override bool VisitEnter(ModelData_Assembly theAssembly) {
      bool ret = (SwigDerivedClassHasMethod("VisitEnter", swigMethodTypes1)) ? EvdaRexCorePINVOKE.ModelData_Model_VoidElementVisitor_VisitEnterSwigExplicitVoidElementVisitor__SWIG_0(swigCPtr, ModelData_Assembly.getCPtr(theAssembly)) : EvdaRexCorePINVOKE.ModelData_Model_VoidElementVisitor_VisitEnter__SWIG_0(swigCPtr, ModelData_Assembly.getCPtr(theAssembly));
      return ret;
    }

    public override void VisitLeave(ModelData_Assembly theAssembly) {
      if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes2)) EvdaRexCorePINVOKE.ModelData_Model_VoidElementVisitor_VisitLeaveSwigExplicitVoidElementVisitor__SWIG_0(swigCPtr, ModelData_Assembly.getCPtr(theAssembly)); else EvdaRexCorePINVOKE.ModelData_Model_VoidElementVisitor_VisitLeave__SWIG_0(swigCPtr, ModelData_Assembly.getCPtr(theAssembly));
    }

    /// <summary>
    /// Keyed on swigMethodTypes3, so an override of only the assembly overload leaves this instance
    /// overload on the ordinary entry.
    /// </summary>
    public override bool VisitEnter(ModelData_Instance theInstance) {
      bool ret = (SwigDerivedClassHasMethod("VisitEnter", swigMethodTypes3)) ? EvdaRexCorePINVOKE.ModelData_Model_VoidElementVisitor_VisitEnterSwigExplicitVoidElementVisitor__SWIG_1(swigCPtr, ModelData_Instance.getCPtr(theInstance)) : EvdaRexCorePINVOKE.ModelData_Model_VoidElementVisitor_VisitEnter__SWIG_1(swigCPtr, ModelData_Instance.getCPtr(theInstance));
      return ret;
    }

    public override void VisitLeave(ModelData_Instance theInstance) {
      if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes4)) EvdaRexCorePINVOKE.ModelData_Model_VoidElementVisitor_VisitLeaveSwigExplicitVoidElementVisitor__SWIG_1(swigCPtr, ModelData_Instance.getCPtr(theInstance)); else EvdaRexCorePINVOKE.ModelData_Model_VoidElementVisitor_VisitLeave__SWIG_1(swigCPtr, ModelData_Instance.getCPtr(theInstance));
    }

    /// <summary>
    /// Creates the native counterpart and connects delegates through this class's own
    /// SwigDirectorConnect; the base class's version is private and does not run here.
    /// </summary>
    public VoidElementVisitor() : this(EvdaRexCorePINVOKE.new_ModelData_Model_VoidElementVisitor_csharp(), true) {
      SwigDirectorConnect();
    }

    /// <summary>
    /// Same registration as the base class, but through the VoidElementVisitor native connect
    /// entry.
    /// </summary>
    private void SwigDirectorConnect() {
      if (SwigDerivedClassHasMethod("Apply", swigMethodTypes0))
        swigDelegate0 = new SwigDelegateVoidElementVisitor_0(SwigDirectorMethodApply);
      if (SwigDerivedClassHasMethod("VisitEnter", swigMethodTypes1))
        swigDelegate1 = new SwigDelegateVoidElementVisitor_1(SwigDirectorMethodVisitEnter__SWIG_0);
      if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes2))
        swigDelegate2 = new SwigDelegateVoidElementVisitor_2(SwigDirectorMethodVisitLeave__SWIG_0);
      if (SwigDerivedClassHasMethod("VisitEnter", swigMethodTypes3))
        swigDelegate3 = new SwigDelegateVoidElementVisitor_3(SwigDirectorMethodVisitEnter__SWIG_1);
      if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes4))
        swigDelegate4 = new SwigDelegateVoidElementVisitor_4(SwigDirectorMethodVisitLeave__SWIG_1);
      EvdaRexCorePINVOKE.ModelData_Model_VoidElementVisitor_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4);
    }

    /// <summary>
    /// A method counts as overridden only when it is declared below VoidElementVisitor, because
    /// VoidElementVisitor itself overrides all five.
    /// </summary>
    private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
      System.Reflection.MethodInfo methodInfo = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
      bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(ModelData_Model.VoidElementVisitor));
      return hasDerivedMethod;
    }

    private void SwigDirectorMethodApply(IntPtr thePart) {
      Apply((thePart == IntPtr.Zero) ? null : new ModelData_Part(thePart, true));
    }

    private bool SwigDirectorMethodVisitEnter__SWIG_0(IntPtr theAssembly) {
      return VisitEnter((theAssembly == IntPtr.Zero) ? null : new ModelData_Assembly(theAssembly, true));
    }

    private void SwigDirectorMethodVisitLeave__SWIG_0(IntPtr theAssembly) {
      VisitLeave((theAssembly == IntPtr.Zero) ? null : new ModelData_Assembly(theAssembly, true));
    }

    private bool SwigDirectorMethodVisitEnter__SWIG_1(IntPtr theInstance) {
      return VisitEnter((theInstance == IntPtr.Zero) ? null : new ModelData_Instance(theInstance, true));
    }

    private void SwigDirectorMethodVisitLeave__SWIG_1(IntPtr theInstance) {
      VisitLeave((theInstance == IntPtr.Zero) ? null : new ModelData_Instance(theInstance, true));
    }

    private static Type[] swigMethodTypes0 = new Type[] { typeof(ModelData_Part) };
    public delegate void SwigDelegateVoidElementVisitor_0(IntPtr thePart);

    private static Type[] swigMethodTypes1 = new Type[] { typeof(ModelData_Assembly) };
    public delegate bool SwigDelegateVoidElementVisitor_1(IntPtr theAssembly);

    private static Type[] swigMethodTypes2 = new Type[] { typeof(ModelData_Assembly) };
    public delegate void SwigDelegateVoidElementVisitor_2(IntPtr theAssembly);

    private static Type[] swigMethodTypes3 = new Type[] { typeof(ModelData_Instance) };
    public delegate bool SwigDelegateVoidElementVisitor_3(IntPtr theInstance);

    private static Type[] swigMethodTypes4 = new Type[] { typeof(ModelData_Instance) };
    public delegate void SwigDelegateVoidElementVisitor_4(IntPtr theInstance);
  }

  /// <summary>
  /// Adds VisitEnter and VisitLeave overloads that take any ModelData_SceneGraphElement, alongside
  /// the part, assembly and instance overloads.
  /// </summary>
  public abstract class CombinedElementVisitor : ModelData_Model.ElementVisitor {
    private HandleRef swigCPtr;
    private SwigDelegateCombinedElementVisitor_0 swigDelegate0;
    private SwigDelegateCombinedElementVisitor_1 swigDelegate1;
    private SwigDelegateCombinedElementVisitor_2 swigDelegate2;
    private SwigDelegateCombinedElementVisitor_3 swigDelegate3;
    private SwigDelegateCombinedElementVisitor_4 swigDelegate4;
    private SwigDelegateCombinedElementVisitor_5 swigDelegate5;
    private SwigDelegateCombinedElementVisitor_6 swigDelegate6;

    /// <summary>
    /// As in VoidElementVisitor, the base gets the upcast pointer and this class keeps the original
    /// pointer.
    /// </summary>
    public CombinedElementVisitor(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Model_CombinedElementVisitor_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_Model.CombinedElementVisitor obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    /// <summary>
    /// Deletes through the combined visitor's native entry, then lets the base zero its own handle
    /// without a second delete.
    /// </summary>
    protected override void Dispose(bool disposing) {
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_Model_CombinedElementVisitor_csharp(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        base.Dispose(disposing);
      }
    }

    public override void Apply(ModelData_Part thePart) {
      if (SwigDerivedClassHasMethod("Apply", swigMethodTypes0)) EvdaRexCorePINVOKE.ModelData_Model_CombinedElementVisitor_ApplySwigExplicitCombinedElementVisitor(swigCPtr, ModelData_Part.getCPtr(thePart)); else EvdaRexCorePINVOKE.ModelData_Model_CombinedElementVisitor_Apply(swigCPtr, ModelData_Part.getCPtr(thePart));
    }

    public override bool VisitEnter(ModelData_Assembly theAssembly) {
      bool ret = (SwigDerivedClassHasMethod("VisitEnter", swigMethodTypes1)) ? EvdaRexCorePINVOKE.ModelData_Model_CombinedElementVisitor_VisitEnterSwigExplicitCombinedElementVisitor__SWIG_0(swigCPtr, ModelData_Assembly.getCPtr(theAssembly)) : EvdaRexCorePINVOKE.ModelData_Model_CombinedElementVisitor_VisitEnter__SWIG_0(swigCPtr, ModelData_Assembly.getCPtr(theAssembly));
      return ret;
    }

    public override void VisitLeave(ModelData_Assembly theAssembly) {
      if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes2)) EvdaRexCorePINVOKE.ModelData_Model_CombinedElementVisitor_VisitLeaveSwigExplicitCombinedElementVisitor__SWIG_0(swigCPtr, ModelData_Assembly.getCPtr(theAssembly)); else EvdaRexCorePINVOKE.ModelData_Model_CombinedElementVisitor_VisitLeave__SWIG_0(swigCPtr, ModelData_Assembly.getCPtr(theAssembly));
    }

    public override bool VisitEnter(ModelData_Instance theInstance) {
      bool ret = (SwigDerivedClassHasMethod("VisitEnter", swigMethodTypes3)) ? EvdaRexCorePINVOKE.ModelData_Model_CombinedElementVisitor_VisitEnterSwigExplicitCombinedElementVisitor__SWIG_1(swigCPtr, ModelData_Instance.getCPtr(theInstance)) : EvdaRexCorePINVOKE.ModelData_Model_CombinedElementVisitor_VisitEnter__SWIG_1(swigCPtr, ModelData_Instance.getCPtr(theInstance));
      return ret;
    }

    public override void VisitLeave(ModelData_Instance theInstance) {
      if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes4)) EvdaRexCorePINVOKE.ModelData_Model_CombinedElementVisitor_VisitLeaveSwigExplicitCombinedElementVisitor__SWIG_1(swigCPtr, ModelData_Instance.getCPtr(theInstance)); else EvdaRexCorePINVOKE.ModelData_Model_CombinedElementVisitor_VisitLeave__SWIG_1(swigCPtr, ModelData_Instance.getCPtr(theInstance));
    }

    /// <summary>
    /// Abstract, so in any concrete subclass the lookup finds it declared below
    /// CombinedElementVisitor and registers its delegate.
    /// </summary>
    public abstract bool VisitEnter(ModelData_SceneGraphElement theElement);

    /// <summary>
    /// Virtual rather than abstract: the explicit native entry is used when a subclass overrides
    /// it, and the ordinary entry otherwise.
    /// </summary>
    public virtual void VisitLeave(ModelData_SceneGraphElement theElement) {
      if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes6)) EvdaRexCorePINVOKE.ModelData_Model_CombinedElementVisitor_VisitLeaveSwigExplicitCombinedElementVisitor__SWIG_2(swigCPtr, ModelData_SceneGraphElement.getCPtr(theElement)); else EvdaRexCorePINVOKE.ModelData_Model_CombinedElementVisitor_VisitLeave__SWIG_2(swigCPtr, ModelData_SceneGraphElement.getCPtr(theElement));
    }

    public CombinedElementVisitor() : this(EvdaRexCorePINVOKE.new_ModelData_Model_CombinedElementVisitor_csharp(), true) {
      SwigDirectorConnect();
    }

    /// <summary>
    /// Registers seven delegates; the last two belong to the general element overloads and are
    /// keyed on swigMethodTypes5 and swigMethodTypes6.
    /// </summary>
    private void SwigDirectorConnect() {
      if (SwigDerivedClassHasMethod("Apply", swigMethodTypes0))
        swigDelegate0 = new SwigDelegateCombinedElementVisitor_0(SwigDirectorMethodApply);
      if (SwigDerivedClassHasMethod("VisitEnter", swigMethodTypes1))
        swigDelegate1 = new SwigDelegateCombinedElementVisitor_1(SwigDirectorMethodVisitEnter__SWIG_0);
      if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes2))
        swigDelegate2 = new SwigDelegateCombinedElementVisitor_2(SwigDirectorMethodVisitLeave__SWIG_0);
      if (SwigDerivedClassHasMethod("VisitEnter", swigMethodTypes3))
        swigDelegate3 = new SwigDelegateCombinedElementVisitor_3(SwigDirectorMethodVisitEnter__SWIG_1);
      if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes4))
        swigDelegate4 = new SwigDelegateCombinedElementVisitor_4(SwigDirectorMethodVisitLeave__SWIG_1);
      if (SwigDerivedClassHasMethod("VisitEnter", swigMethodTypes5))
        swigDelegate5 = new SwigDelegateCombinedElementVisitor_5(SwigDirectorMethodVisitEnter__SWIG_2);
      if (SwigDerivedClassHasMethod("VisitLeave", swigMethodTypes6))
        swigDelegate6 = new SwigDelegateCombinedElementVisitor_6(SwigDirectorMethodVisitLeave__SWIG_2);
      EvdaRexCorePINVOKE.ModelData_Model_CombinedElementVisitor_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6);
    }

    /// <summary>
    /// Counts a method as overridden only when it is declared below CombinedElementVisitor.
    /// </summary>
    private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
      System.Reflection.MethodInfo methodInfo = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
      bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(ModelData_Model.CombinedElementVisitor));
      return hasDerivedMethod;
    }

    private void SwigDirectorMethodApply(IntPtr thePart) {
      Apply((thePart == IntPtr.Zero) ? null : new ModelData_Part(thePart, true));
    }

    private bool SwigDirectorMethodVisitEnter__SWIG_0(IntPtr theAssembly) {
      // Overload resolution picks VisitEnter(ModelData_Assembly), so the subclass override of the
      // typed method receives the assembly.
      return VisitEnter((theAssembly == IntPtr.Zero) ? null : new ModelData_Assembly(theAssembly, true));
    }

    private void SwigDirectorMethodVisitLeave__SWIG_0(IntPtr theAssembly) {
      VisitLeave((theAssembly == IntPtr.Zero) ? null : new ModelData_Assembly(theAssembly, true));
    }

    private bool SwigDirectorMethodVisitEnter__SWIG_1(IntPtr theInstance) {
      return VisitEnter((theInstance == IntPtr.Zero) ? null : new ModelData_Instance(theInstance, true));
    }

    private void SwigDirectorMethodVisitLeave__SWIG_1(IntPtr theInstance) {
      VisitLeave((theInstance == IntPtr.Zero) ? null : new ModelData_Instance(theInstance, true));
    }

    /// <summary>
    /// The wrapper's static type is ModelData_SceneGraphElement, so overload resolution picks the
    /// general VisitEnter rather than the assembly or instance one.
    /// </summary>
    private bool SwigDirectorMethodVisitEnter__SWIG_2(IntPtr theElement) {
      return VisitEnter((theElement == IntPtr.Zero) ? null : new ModelData_SceneGraphElement(theElement, true));
    }

    private void SwigDirectorMethodVisitLeave__SWIG_2(IntPtr theElement) {
      VisitLeave((theElement == IntPtr.Zero) ? null : new ModelData_SceneGraphElement(theElement, true));
    }

    private static Type[] swigMethodTypes0 = new Type[] { typeof(ModelData_Part) };
    public delegate void SwigDelegateCombinedElementVisitor_0(IntPtr thePart);

    private static Type[] swigMethodTypes1 = new Type[] { typeof(ModelData_Assembly) };
    public delegate bool SwigDelegateCombinedElementVisitor_1(IntPtr theAssembly);

    private static Type[] swigMethodTypes2 = new Type[] { typeof(ModelData_Assembly) };
    public delegate void SwigDelegateCombinedElementVisitor_2(IntPtr theAssembly);

    private static Type[] swigMethodTypes3 = new Type[] { typeof(ModelData_Instance) };
    public delegate bool SwigDelegateCombinedElementVisitor_3(IntPtr theInstance);

    private static Type[] swigMethodTypes4 = new Type[] { typeof(ModelData_Instance) };
    public delegate void SwigDelegateCombinedElementVisitor_4(IntPtr theInstance);

    /// <summary>
    /// These arrays keep the general element overloads apart from the assembly and instance
    /// overloads that share their names.
    /// </summary>
    private static Type[] swigMethodTypes5 = new Type[] { typeof(ModelData_SceneGraphElement) };
    public delegate bool SwigDelegateCombinedElementVisitor_5(IntPtr theElement);

    private static Type[] swigMethodTypes6 = new Type[] { typeof(ModelData_SceneGraphElement) };
    public delegate void SwigDelegateCombinedElementVisitor_6(IntPtr theElement);
  }

  /// <summary>
  /// Iterator over scene graph elements; call HasNext before each Next.
  /// </summary>
  public class ElementIterator : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public ElementIterator(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_Model.ElementIterator obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~ElementIterator() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Single release through the iterator's native destructor entry.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_Model_ElementIterator(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    /// <summary>
    /// Builds the iterator over a model; native failures during construction are rethrown here.
    /// </summary>
    public ElementIterator(ModelData_Model theModel) : this(EvdaRexCorePINVOKE.new_ModelData_Model_ElementIterator__SWIG_0(ModelData_Model.getCPtr(theModel)), true) {
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    public ElementIterator(ModelData_SceneGraphElement theElement) : this(EvdaRexCorePINVOKE.new_ModelData_Model_ElementIterator__SWIG_1(ModelData_SceneGraphElement.getCPtr(theElement)), true) {
    }

    public ElementIterator(ModelData_Layer theLayer) : this(EvdaRexCorePINVOKE.new_ModelData_Model_ElementIterator__SWIG_2(ModelData_Layer.getCPtr(theLayer)), true) {
    }

    public bool HasNext() {
      bool ret = EvdaRexCorePINVOKE.ModelData_Model_ElementIterator_HasNext(swigCPtr);
      return ret;
    }

    /// <summary>
    /// Returns a new owning element wrapper, or null when the native side returns a zero pointer.
    /// </summary>
    public ModelData_SceneGraphElement Next() {
      IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Model_ElementIterator_Next__SWIG_0(swigCPtr);
      return (cPtr == IntPtr.Zero) ? null : new ModelData_SceneGraphElement(cPtr, true);
    }

  }

  /// <summary>
  /// Iterator over a model's layers, used by calling HasNext and then Next in that order.
  /// </summary>
  public class LayerIterator : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public LayerIterator(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_Model.LayerIterator obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~LayerIterator() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Single release through the layer iterator's native destructor entry.
    /// </summary>
    protected virtual void Dispose(bool disposing) {
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_Model_LayerIterator(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    /// <summary>
    /// Native failures during construction are rethrown from this constructor.
    /// </summary>
    public LayerIterator(ModelData_Model theModel) : this(EvdaRexCorePINVOKE.new_ModelData_Model_LayerIterator(ModelData_Model.getCPtr(theModel)), true) {
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    public bool HasNext() {
      bool ret = EvdaRexCorePINVOKE.ModelData_Model_LayerIterator_HasNext(swigCPtr);
      return ret;
    }

    /// <summary>
    /// Returns a new owning layer wrapper, or null for a zero pointer.
    /// </summary>
    public ModelData_Layer Next() {
      IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Model_LayerIterator_Next__SWIG_0(swigCPtr);
      return (cPtr == IntPtr.Zero) ? null : new ModelData_Layer(cPtr, true);
    }

  }

  /// <summary>
  /// Base for layer callbacks, with a single delegate for Apply.
  /// </summary>
  public abstract class LayerVisitor : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;
    private SwigDelegateLayerVisitor_0 swigDelegate0;

    public LayerVisitor(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_Model.LayerVisitor obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~LayerVisitor() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_Model_LayerVisitor_csharp(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    /// <summary>
    /// Creates the native counterpart owned by this wrapper and connects the Apply delegate.
    /// </summary>
    public LayerVisitor() : this(EvdaRexCorePINVOKE.new_ModelData_Model_LayerVisitor_csharp(), true) {
      SwigDirectorConnect();
    }

    /// <summary>
    /// Registers the Apply delegate only when a subclass declares it; because Apply is abstract,
    /// every concrete subclass does.
    /// </summary>
    private void SwigDirectorConnect() {
      if (SwigDerivedClassHasMethod("Apply", swigMethodTypes0))
        swigDelegate0 = new SwigDelegateLayerVisitor_0(SwigDirectorMethodApply);
      EvdaRexCorePINVOKE.ModelData_Model_LayerVisitor_director_connect(swigCPtr, swigDelegate0);
    }

    private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
      System.Reflection.MethodInfo methodInfo = GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
      bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(ModelData_Model.LayerVisitor));
      return hasDerivedMethod;
    }

    /// <summary>
    /// Wraps a nonzero layer pointer as an owning ModelData_Layer before calling the override; a
    /// zero pointer becomes null.
    /// </summary>
    private void SwigDirectorMethodApply(IntPtr theLayer) {
      Apply((theLayer == IntPtr.Zero) ? null : new ModelData_Layer(theLayer, true));
    }

    /// <summary>
    /// Selects Apply(ModelData_Layer) in the override lookup.
    /// </summary>
    private static Type[] swigMethodTypes0 = new Type[] { typeof(ModelData_Layer) };
    public delegate void SwigDelegateLayerVisitor_0(IntPtr theLayer);
    public abstract void Apply(ModelData_Layer theLayer);
  }

}

}
