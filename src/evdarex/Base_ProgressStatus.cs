/*
 * Wraps a native progress status and adds two abstract callback classes through which managed code
 * receives its notifications and answers its cancellation queries. Each wrapper keeps a native
 * pointer and an ownership flag, and it deletes an owned native object when disposed or finalized.
 * The Observer and CancellationChecker constructors hand their overridden methods to the native
 * side as delegates, and the native side calls back through them. Register and
 * SetCancellationChecker pass only raw pointers and keep no reference, so the caller must keep an
 * attached observer or checker reachable, because its finalizer deletes its native object.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Progress of a long operation, reported to registered observers and cancelled through a checker.
/// </summary>
public class Base_ProgressStatus : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  /// <summary>
  /// Pass false for cMemoryOwn when wrapping a status the native side still owns, as the callback
  /// methods below do.
  /// </summary>
  public Base_ProgressStatus(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(Base_ProgressStatus obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_ProgressStatus() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The flag is cleared before the delete and the pointer is zeroed after it, so repeated Dispose
  /// calls free the native object at most once. The lock serialises calls that run at the same
  /// time.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_Base_ProgressStatus(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public Base_ProgressStatus() : this(EvdaRexCorePINVOKE.new_Base_ProgressStatus(), true) {
  }

  /// <summary>
  /// A native error recorded during the call is stored as pending and rethrown here as a managed
  /// exception. A null observer is sent as a zero pointer.
  /// </summary>
  public void Register(Base_ProgressStatus.Observer theObserver) {
    EvdaRexCorePINVOKE.Base_ProgressStatus_Register(swigCPtr, Base_ProgressStatus.Observer.getCPtr(theObserver));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Unregister(Base_ProgressStatus.Observer theObserver) {
    EvdaRexCorePINVOKE.Base_ProgressStatus_Unregister(swigCPtr, Base_ProgressStatus.Observer.getCPtr(theObserver));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public void Cancel() {
    EvdaRexCorePINVOKE.Base_ProgressStatus_Cancel(swigCPtr);
  }

  /// <summary>
  /// A null checker is sent as a zero pointer. This wrapper keeps no reference to the checker
  /// object.
  /// </summary>
  public void SetCancellationChecker(Base_ProgressStatus.CancellationChecker theChecker) {
    EvdaRexCorePINVOKE.Base_ProgressStatus_SetCancellationChecker(swigCPtr, Base_ProgressStatus.CancellationChecker.getCPtr(theChecker));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }


  /// <summary>
  /// Notified by the native side when a progress status changes, completes or is cancelled.
  /// </summary>
  public abstract class Observer : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;
    /// <summary>
    /// These fields keep the three delegates reachable for as long as the Observer lives, because
    /// the native side calls them after SwigDirectorConnect returns. A delegate left null reaches
    /// the native side as a null callback.
    /// </summary>
    private SwigDelegateObserver_0 swigDelegate0;
    private SwigDelegateObserver_1 swigDelegate1;
    private SwigDelegateObserver_2 swigDelegate2;

    public Observer(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(Observer obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~Observer() {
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
            EvdaRexCorePINVOKE.delete_Base_ProgressStatus_Observer_csharp(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    /// <summary>
    /// Creates an owned native observer first and only then connects the callbacks, because
    /// SwigDirectorConnect passes swigCPtr to the native side.
    /// </summary>
    public Observer() : this(EvdaRexCorePINVOKE.new_Base_ProgressStatus_Observer_csharp(), true) {
      SwigDirectorConnect();
    }

    public void SetAllNotifyingThreads() {
      EvdaRexCorePINVOKE.Base_ProgressStatus_Observer_SetAllNotifyingThreads(swigCPtr);
    }

    /// <summary>
    /// Each of these receives either a non-owning wrapper or null, so disposing the argument leaves
    /// the native status alive.
    /// </summary>
    public abstract void ChangedValue(Base_ProgressStatus theStatus);
    public abstract void Completed(Base_ProgressStatus theStatus);
    public abstract void Canceled(Base_ProgressStatus theStatus);

    private void SwigDirectorConnect() {
      // Only methods that the runtime type overrides get a delegate. A concrete subclass must
      // override all three abstract methods, so all three are connected.
      if (SwigDerivedClassHasMethod("ChangedValue", swigMethodTypes0))
        swigDelegate0 = new SwigDelegateObserver_0(SwigDirectorMethodChangedValue__0);
      if (SwigDerivedClassHasMethod("Completed", swigMethodTypes1))
        swigDelegate1 = new SwigDelegateObserver_1(SwigDirectorMethodCompleted__1);
      if (SwigDerivedClassHasMethod("Canceled", swigMethodTypes2))
        swigDelegate2 = new SwigDelegateObserver_2(SwigDirectorMethodCanceled__2);
      EvdaRexCorePINVOKE.Base_ProgressStatus_Observer_director_connect(swigCPtr, swigDelegate0, swigDelegate1, swigDelegate2);
    }

    private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
      System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
      // Looks up the method on the runtime type with the exact parameter list and counts it as
      // overridden when its declaring type derives from Observer. For example, with class
      // MyObserver : Observer the lookup finds MyObserver.ChangedValue, its DeclaringType is
      // MyObserver, and the result is true.
      bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(Base_ProgressStatus.Observer));
      return hasDerivedMethod;
    }

    /// <summary>
    /// Entry point for native calls. A zero pointer becomes null, and any other pointer is wrapped
    /// with ownership false, so the new wrapper never deletes the status it was handed.
    /// </summary>
    private void SwigDirectorMethodChangedValue__0(IntPtr theStatus) {
      ChangedValue((theStatus == IntPtr.Zero) ? null : new Base_ProgressStatus(theStatus, false));
    }

    private void SwigDirectorMethodCompleted__1(IntPtr theStatus) {
      Completed((theStatus == IntPtr.Zero) ? null : new Base_ProgressStatus(theStatus, false));
    }

    private void SwigDirectorMethodCanceled__2(IntPtr theStatus) {
      Canceled((theStatus == IntPtr.Zero) ? null : new Base_ProgressStatus(theStatus, false));
    }

    /// <summary>
    /// Parameter lists for the reflection lookup. They must match the abstract signatures, or the
    /// lookup will not find the overrides.
    /// </summary>
    private static Type[] swigMethodTypes0 = new Type[] { typeof(Base_ProgressStatus) };
    private static Type[] swigMethodTypes1 = new Type[] { typeof(Base_ProgressStatus) };
    private static Type[] swigMethodTypes2 = new Type[] { typeof(Base_ProgressStatus) };
    /// <summary>
    /// These are the signatures the native side calls, each with a raw status pointer.
    /// </summary>
    public delegate void SwigDelegateObserver_0(IntPtr theStatus);
    public delegate void SwigDelegateObserver_1(IntPtr theStatus);
    public delegate void SwigDelegateObserver_2(IntPtr theStatus);
  }

  /// <summary>
  /// Asked by the native side whether the operation should stop.
  /// </summary>
  public abstract class CancellationChecker : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;
    private SwigDelegateCancellationChecker_0 swigDelegate0;

    public CancellationChecker(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(CancellationChecker obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~CancellationChecker() {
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
            EvdaRexCorePINVOKE.delete_Base_ProgressStatus_CancellationChecker_csharp(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    /// <summary>
    /// Creates an owned native checker, then connects Apply to it.
    /// </summary>
    public CancellationChecker() : this(EvdaRexCorePINVOKE.new_Base_ProgressStatus_CancellationChecker_csharp(), true) {
      SwigDirectorConnect();
    }

    /// <summary>
    /// The native side reaches this through SwigDirectorMethodApply__0, which returns its result
    /// unchanged.
    /// </summary>
    public abstract bool Apply();

    private void SwigDirectorConnect() {
      if (SwigDerivedClassHasMethod("Apply", swigMethodTypes0))
        swigDelegate0 = new SwigDelegateCancellationChecker_0(SwigDirectorMethodApply__0);
      EvdaRexCorePINVOKE.Base_ProgressStatus_CancellationChecker_director_connect(swigCPtr, swigDelegate0);
    }

    private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
      System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
      bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(Base_ProgressStatus.CancellationChecker));
      return hasDerivedMethod;
    }

    private bool SwigDirectorMethodApply__0() {
      return Apply();
    }

    /// <summary>
    /// Apply takes no arguments, so the lookup uses an empty parameter list.
    /// </summary>
    private static Type[] swigMethodTypes0 = new Type[] {  };
    public delegate bool SwigDelegateCancellationChecker_0();
  }
}

}
