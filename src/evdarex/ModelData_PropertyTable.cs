/*
 * Wraps a native property table and lets managed code walk its entries with a visitor. Accept
 * hands the table and a visitor's native handle to native code, which calls back once per property
 * through one of eight delegates that SwigDirectorConnect registered when the visitor was built.
 * Each callback wraps its raw pointers in non-owning objects and then calls the matching typed
 * Apply overload. TimeType is a small wrapper whose value is read and written straight through to
 * native memory.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Named properties (numbers, strings, times, points, boxes) of a scene graph element.
/// </summary>
public class ModelData_PropertyTable : ModelData_BaseObject {
  /// <summary>
  /// Pointer to the native table as this type, kept apart from the upcast pointer the base holds;
  /// HandleRef keeps this wrapper reachable until each native call that receives it returns.
  /// </summary>
  private HandleRef swigCPtr;

  /// <summary>
  /// The pointer is upcast before it reaches the base, so the base and this class may hold
  /// different addresses for one object; cMemoryOwn decides whether Dispose deletes it.
  /// </summary>
  public ModelData_PropertyTable(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_PropertyTable_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper maps to a zero handle, so native code receives a null pointer and no managed
  /// exception is thrown here.
  /// </summary>
  public new static HandleRef getCPtr(ModelData_PropertyTable obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The ownership flag is cleared before the delete, so a repeated Dispose, or the base's Dispose
  /// reading the same flag, cannot delete twice; zeroing the handle makes later calls pass a null
  /// pointer.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_PropertyTable(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public bool IsEmpty() {
    bool ret = EvdaRexCorePINVOKE.ModelData_PropertyTable_IsEmpty(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Native code walks the table and calls theVisitor's Apply overloads before this returns; a null
  /// visitor goes across as a zero handle. Any exception the native side left pending is thrown
  /// here after the walk.
  /// </summary>
  public void Accept(ModelData_PropertyTable.Visitor theVisitor) {
    EvdaRexCorePINVOKE.ModelData_PropertyTable_Accept(swigCPtr, ModelData_PropertyTable.Visitor.getCPtr(theVisitor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }


  /// <summary>
  /// Native code calls the Apply overload that matches each property value.
  /// </summary>
  public abstract class Visitor : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;
    /// <summary>
    /// One delegate per Apply overload, in the order of swigMethodTypes0 to 7; the fields keep them
    /// from being collected while native code still holds their function pointers.
    /// </summary>
    private SwigDelegateVisitor_0 swigDelegate0;
    private SwigDelegateVisitor_1 swigDelegate1;
    private SwigDelegateVisitor_2 swigDelegate2;
    private SwigDelegateVisitor_3 swigDelegate3;
    private SwigDelegateVisitor_4 swigDelegate4;
    private SwigDelegateVisitor_5 swigDelegate5;
    private SwigDelegateVisitor_6 swigDelegate6;
    private SwigDelegateVisitor_7 swigDelegate7;

    public Visitor(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(Visitor obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~Visitor() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {
      lock(this) {
        if (swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_PropertyTable_Visitor_csharp(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    /// <summary>
    /// Creates a native visitor owned by this wrapper and only then connects callbacks, because
    /// SwigDirectorConnect sends swigCPtr to native code and needs it set.
    /// </summary>
    public Visitor() : this(EvdaRexCorePINVOKE.new_ModelData_PropertyTable_Visitor_csharp(), true) {
      SwigDirectorConnect();
    }

    public abstract void Apply(Base_UTF16String theName, int theValue);
    public abstract void Apply(Base_UTF16String theName, long theValue);
    public abstract void Apply(Base_UTF16String theName, float theValue);
    public abstract void Apply(Base_UTF16String theName, double theValue);
    public abstract void Apply(Base_UTF16String theName, Base_UTF16String theValue);
    public abstract void Apply(Base_UTF16String theName, ModelData_PropertyTable.TimeType theValue);
    public abstract void Apply(Base_UTF16String theName, ModelData_Point theValue);
    public abstract void Apply(Base_UTF16String theName, ModelData_Box theValue);

    /// <summary>
    /// A delegate is made for overload i only when the runtime type's Apply with parameter types
    /// swigMethodTypes i is declared below Visitor; other slots get null. Since every Apply is
    /// abstract, a concrete subclass overrides all eight and every slot is filled. Keep the eight
    /// arguments in this order: slots 4 to 7 share one delegate signature and are told apart only
    /// by position.
    /// </summary>
    private void SwigDirectorConnect() {
      if (SwigDerivedClassHasMethod("Apply", swigMethodTypes0))
        swigDelegate0 = new SwigDelegateVisitor_0(SwigDirectorMethodApply__0);
      if (SwigDerivedClassHasMethod("Apply", swigMethodTypes1))
        swigDelegate1 = new SwigDelegateVisitor_1(SwigDirectorMethodApply__1);
      if (SwigDerivedClassHasMethod("Apply", swigMethodTypes2))
        swigDelegate2 = new SwigDelegateVisitor_2(SwigDirectorMethodApply__2);
      if (SwigDerivedClassHasMethod("Apply", swigMethodTypes3))
        swigDelegate3 = new SwigDelegateVisitor_3(SwigDirectorMethodApply__3);
      if (SwigDerivedClassHasMethod("Apply", swigMethodTypes4))
        swigDelegate4 = new SwigDelegateVisitor_4(SwigDirectorMethodApply__4);
      if (SwigDerivedClassHasMethod("Apply", swigMethodTypes5))
        swigDelegate5 = new SwigDelegateVisitor_5(SwigDirectorMethodApply__5);
      if (SwigDerivedClassHasMethod("Apply", swigMethodTypes6))
        swigDelegate6 = new SwigDelegateVisitor_6(SwigDirectorMethodApply__6);
      if (SwigDerivedClassHasMethod("Apply", swigMethodTypes7))
        swigDelegate7 = new SwigDelegateVisitor_7(SwigDirectorMethodApply__7);
      EvdaRexCorePINVOKE.ModelData_PropertyTable_Visitor_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2, swigDelegate3, swigDelegate4, swigDelegate5, swigDelegate6, swigDelegate7);
    }

    /// <summary>
    /// GetMethod with exact parameter types returns the most derived override, so DeclaringType is
    /// the subclass whenever a subclass overrides that overload.
    /// </summary>
    private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
      System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
      bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(ModelData_PropertyTable.Visitor));
      return hasDerivedMethod;
    }

    /// <summary>
    /// The name pointer is wrapped without ownership, so disposing the wrapper never frees the
    /// native string; a zero pointer becomes null. A native int property arrives here and goes to
    /// Apply(Base_UTF16String, int).
    /// </summary>
    private void SwigDirectorMethodApply__0(IntPtr theName, int theValue) {
      Apply((theName == IntPtr.Zero) ? null : new Base_UTF16String(theName, false), theValue);
    }

    private void SwigDirectorMethodApply__1(IntPtr theName, long theValue) {
      Apply((theName == IntPtr.Zero) ? null : new Base_UTF16String(theName, false), theValue);
    }

    private void SwigDirectorMethodApply__2(IntPtr theName, float theValue) {
      Apply((theName == IntPtr.Zero) ? null : new Base_UTF16String(theName, false), theValue);
    }

    private void SwigDirectorMethodApply__3(IntPtr theName, double theValue) {
      Apply((theName == IntPtr.Zero) ? null : new Base_UTF16String(theName, false), theValue);
    }

    /// <summary>
    /// Slots 4 to 7 all receive two pointers; only the wrapper built for theValue differs, here a
    /// non-owning Base_UTF16String.
    /// </summary>
    private void SwigDirectorMethodApply__4(IntPtr theName, IntPtr theValue) {
      Apply((theName == IntPtr.Zero) ? null : new Base_UTF16String(theName, false), (theValue == IntPtr.Zero) ? null : new Base_UTF16String(theValue, false));
    }

    private void SwigDirectorMethodApply__5(IntPtr theName, IntPtr theValue) {
      Apply((theName == IntPtr.Zero) ? null : new Base_UTF16String(theName, false), (theValue == IntPtr.Zero) ? null : new ModelData_PropertyTable.TimeType(theValue, false));
    }

    private void SwigDirectorMethodApply__6(IntPtr theName, IntPtr theValue) {
      Apply((theName == IntPtr.Zero) ? null : new Base_UTF16String(theName, false), (theValue == IntPtr.Zero) ? null : new ModelData_Point(theValue, false));
    }

    private void SwigDirectorMethodApply__7(IntPtr theName, IntPtr theValue) {
      Apply((theName == IntPtr.Zero) ? null : new Base_UTF16String(theName, false), (theValue == IntPtr.Zero) ? null : new ModelData_Box(theValue, false));
    }

    /// <summary>
    /// Index i must stay paired with delegate i and SwigDirectorMethodApply__i, or a property would
    /// reach the wrong overload.
    /// </summary>
    private static Type[] swigMethodTypes0 = new Type[] { typeof(Base_UTF16String), typeof(int) };
    private static Type[] swigMethodTypes1 = new Type[] { typeof(Base_UTF16String), typeof(long) };
    private static Type[] swigMethodTypes2 = new Type[] { typeof(Base_UTF16String), typeof(float) };
    private static Type[] swigMethodTypes3 = new Type[] { typeof(Base_UTF16String), typeof(double) };
    private static Type[] swigMethodTypes4 = new Type[] { typeof(Base_UTF16String), typeof(Base_UTF16String) };
    private static Type[] swigMethodTypes5 = new Type[] { typeof(Base_UTF16String), typeof(ModelData_PropertyTable.TimeType) };
    private static Type[] swigMethodTypes6 = new Type[] { typeof(Base_UTF16String), typeof(ModelData_Point) };
    private static Type[] swigMethodTypes7 = new Type[] { typeof(Base_UTF16String), typeof(ModelData_Box) };
    public delegate void SwigDelegateVisitor_0(IntPtr theName, int theValue);
    public delegate void SwigDelegateVisitor_1(IntPtr theName, long theValue);
    public delegate void SwigDelegateVisitor_2(IntPtr theName, float theValue);
    public delegate void SwigDelegateVisitor_3(IntPtr theName, double theValue);
    public delegate void SwigDelegateVisitor_4(IntPtr theName, IntPtr theValue);
    public delegate void SwigDelegateVisitor_5(IntPtr theName, IntPtr theValue);
    public delegate void SwigDelegateVisitor_6(IntPtr theName, IntPtr theValue);
    public delegate void SwigDelegateVisitor_7(IntPtr theName, IntPtr theValue);
  }

  /// <summary>
  /// A point in time as the native side stores it: seconds since the Unix epoch.
  /// </summary>
  public class TimeType : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public TimeType(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(TimeType obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~TimeType() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {
      lock(this) {
        if (swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_PropertyTable_TimeType(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    public TimeType() : this(EvdaRexCorePINVOKE.new_ModelData_PropertyTable_TimeType(), true) {
    }

    /// <summary>
    /// Every get and set goes straight to the native object with no managed copy, so a change made
    /// through another wrapper of the same pointer shows up here.
    /// </summary>
    public long myValue {
      set {
        EvdaRexCorePINVOKE.ModelData_PropertyTable_TimeType_myValue_set(swigCPtr, value);
      }
      get {
        long ret = EvdaRexCorePINVOKE.ModelData_PropertyTable_TimeType_myValue_get(swigCPtr);
        return ret;
      }
    }

  }
}

}
