/*
 * Abstract base for managed log appenders whose Append the native side can reach through a
 * delegate passed at construction. Each protected constructor creates an owning native appender
 * and then calls SwigDirectorConnect, which uses reflection to check whether the runtime type
 * declares Append and, if so, hands the native side a delegate that forwards to it. The nested
 * Sentry class wraps a separate native object created from a logger and an appender.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex
{
//-------------------------------------------------------------------------

public abstract class Base_LoggerAppender : System.IDisposable
{
  private System.Runtime.InteropServices.HandleRef swigCPtr;
  protected bool swigCMemOwn;
  /// <summary>
  /// Kept in a field so the delegate handed to the native side stays reachable as long as this
  /// appender does.
  /// </summary>
  private SwigDelegateBase_LoggerAppender_0 swigDelegate0;

  public abstract void Append (string theMessage);

  public Base_LoggerAppender (System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  public static System.Runtime.InteropServices.HandleRef getCPtr (Base_LoggerAppender obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_LoggerAppender () {
    Dispose(false);
  }

  public void Dispose () {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose (bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_Base_LoggerAppender_csharp (swigCPtr);
        }
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
    }
  }

  protected Base_LoggerAppender ()
    : this (EvdaRexCorePINVOKE.new_Base_LoggerAppender_csharp__SWIG_0 (), true)
  {
    // Connecting must follow creation of the native object because director_connect receives
    // swigCPtr.
    SwigDirectorConnect ();
  }

  protected Base_LoggerAppender (Base_LoggerAppender theAppender)
    : this (EvdaRexCorePINVOKE.new_Base_LoggerAppender_csharp__SWIG_1
      (Base_LoggerAppender.getCPtr (theAppender)), true)
  {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) 
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();

    SwigDirectorConnect ();
  }

  // used by SwigDirectorConnect to determine if Append was overriden
  private static Type[] swigMethodTypes0 =
    new Type[] {typeof (string)};

  private void SwigDirectorConnect ()
  {
    // Because Append is abstract, any concrete subclass declares it, so for a class FileAppender
    // overriding Append the declaring type is FileAppender and the delegate is created.
    if (SwigDerivedClassHasMethod ("Append", swigMethodTypes0))
      swigDelegate0 = new SwigDelegateBase_LoggerAppender_0 (
        SwigDirectorMethodAppend);

    // swigDelegate0 is null here when no override was found, and that null is passed on as is.
    EvdaRexCorePINVOKE.Base_LoggerAppender_director_connect (swigCPtr, 
      swigDelegate0);
  }

  private bool SwigDerivedClassHasMethod (string methodName, 
    Type[] methodTypes)
  {
    // Looks up an instance method with exactly the given parameter types on the runtime type,
    // public or not.
    System.Reflection.MethodInfo methodInfo = GetType ().GetMethod
      (methodName, System.Reflection.BindingFlags.Public 
      | System.Reflection.BindingFlags.NonPublic 
      | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    // IsSubclassOf is false for Base_LoggerAppender itself, so only a method declared in a derived
    // class counts.
    bool hasDerivedMethod = 
      methodInfo.DeclaringType.IsSubclassOf (typeof (Base_LoggerAppender));
    return hasDerivedMethod;
  }

  private void SwigDirectorMethodAppend (string theMessage)
  {
    // Entry point for the delegate: forwards the native message string to the subclass's Append.
    Append (theMessage);
  }

  public class Sentry : System.IDisposable {
    private System.Runtime.InteropServices.HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public Sentry (System.IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
    }

    public static System.Runtime.InteropServices.HandleRef getCPtr (Sentry obj) {
      return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
    }

    ~Sentry () {
      Dispose(false);
    }

    public void Dispose () {
      Dispose(true);
      System.GC.SuppressFinalize(this);
    }

    protected virtual void Dispose (bool disposing) {
      lock(this) {
        if (swigCPtr.Handle != System.IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_Base_LoggerAppender_csharp_Sentry (swigCPtr);
          }
          swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
        }
      }
    }

    /// <summary>
    /// Builds an owning native Sentry from the logger and appender pointers; a null argument
    /// becomes a zero pointer through getCPtr, and any native failure is thrown here.
    /// </summary>
    public Sentry (Base_Logger theLogger, evdarex.Base_LoggerAppender theAppender) : this (EvdaRexCorePINVOKE.new_Base_LoggerAppender_csharp_Sentry (Base_Logger.getCPtr (theLogger), 
        Base_LoggerAppender.getCPtr (theAppender)), true) {
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) 
        throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve ();
    }

  }

  public delegate void SwigDelegateBase_LoggerAppender_0 (string theMessage);

}
}
