/*
 * Wraps a native logger whose accepted level can be set and queried and to which appenders are
 * registered over a level range. Registration goes first to the native side and then into a
 * managed list, and Unregister reverses both; Dispose of an owning logger unregisters every listed
 * appender before deleting the native logger. GlobalInstance lazily wraps the native global logger
 * without ownership and reuses that one wrapper.
 */
namespace evdarex {

public class Base_Logger : System.IDisposable
{
  private System.Runtime.InteropServices.HandleRef swigCPtr;
  protected bool swigCMemOwn;

  /// <summary>
  /// Cached wrapper returned by GlobalInstance; created on the first call.
  /// </summary>
  private static Base_Logger theGlobalLogger;

  /// <summary>
  /// Values are passed as ints, so Trace is 0 and Fatal is 5; SetLevel(Level.Warning) sends 3.
  /// </summary>
  public enum Level {
    Trace,
    Debug,
    Info,
    Warning,
    Error,
    Fatal
  };

  /// <summary>
  /// Holds a managed reference to each registered appender, keeping them reachable as long as this
  /// logger is; a duplicate registration adds a second entry.
  /// </summary>
  private System.Collections.Generic.List<Base_LoggerAppender>
    myAppenders = new System.Collections.Generic.List<Base_LoggerAppender>();

  public Base_Logger (System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new System.Runtime.InteropServices.HandleRef(this, cPtr);
  }

  public static System.Runtime.InteropServices.HandleRef getCPtr (Base_Logger obj) {
    return (obj == null) ? new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_Logger () {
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
          // Appenders are unregistered only when this wrapper owns the native logger; a non-owning
          // wrapper such as the global one just drops its handle.
          if (myAppenders.Count > 0) {
            // Unregister removes entries from myAppenders, so iterating over a copy avoids
            // modifying the list being enumerated, which would throw.
            System.Collections.Generic.List<Base_LoggerAppender> anAppenders =
              new System.Collections.Generic.List<Base_LoggerAppender>(myAppenders);
            foreach (Base_LoggerAppender anAppender in anAppenders) {
              Unregister (anAppender);
            }
          }
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_Base_Logger (swigCPtr);
        }
        swigCPtr = new System.Runtime.InteropServices.HandleRef(null, System.IntPtr.Zero);
      }
    }
  }

  private void AddAppender (Base_LoggerAppender theAppender)
  {
    myAppenders.Add (theAppender);
  }

  private void RemoveAppender (Base_LoggerAppender theAppender)
  {
    myAppenders.Remove (theAppender);
  }

  private static Base_Logger GlobalInstanceImpl ()
  {
    // Passing false means disposing this wrapper never deletes the native global logger.
    Base_Logger aLogger = new Base_Logger
      (EvdaRexCorePINVOKE.Base_Logger_GlobalInstanceImpl (), false);
    return aLogger;
  }

  /// Sets minimal logging level this logger accepts
  /// \param theLevel - minimal logging level
  public void SetLevel (Level theLevel)
  {
    EvdaRexCorePINVOKE.Base_Logger_SetLevel (swigCPtr, (int)theLevel);
  }

  /// Returns levels of events this logger accepts 
  public Level GetLevel ()
  {
    Level aLevel = (Level)EvdaRexCorePINVOKE.Base_Logger_GetLevel (swigCPtr);
    return aLevel;
  }

  /// Returns true if events of specified level will be logged
  public bool CanAccept (Level theLevel)
  {
    bool ret = EvdaRexCorePINVOKE.Base_Logger_CanAccept (swigCPtr, (int)theLevel);
    return ret;
  }

  /// <summary>
  /// The three RegisterImpl overloads call separate native entry points according to how many level
  /// bounds are given.
  /// </summary>
  private void RegisterImpl (Base_LoggerAppender theAppender,
    Level theMinLevel, Level theMaxLevel)
  {
    EvdaRexCorePINVOKE.Base_Logger_RegisterImpl__SWIG_0 (swigCPtr,
      Base_LoggerAppender.getCPtr (theAppender), (int)theMinLevel, (int)theMaxLevel);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve ();
  }

  private void RegisterImpl (Base_LoggerAppender theAppender,
    Level theMinLevel)
  {
    EvdaRexCorePINVOKE.Base_Logger_RegisterImpl__SWIG_1 (swigCPtr,
      Base_LoggerAppender.getCPtr (theAppender), (int)theMinLevel);
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve ();
  }

  private void RegisterImpl (Base_LoggerAppender theAppender)
  {
    EvdaRexCorePINVOKE.Base_Logger_RegisterImpl__SWIG_2 (swigCPtr,
      Base_LoggerAppender.getCPtr (theAppender));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) 
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve ();
  }

  private void UnregisterImpl (Base_LoggerAppender theAppender)
  {
    EvdaRexCorePINVOKE.Base_Logger_UnregisterImpl (swigCPtr,
      Base_LoggerAppender.getCPtr (theAppender));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) 
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve ();
  }


  // Methods used by handwritten C# code

  public static Base_Logger GlobalInstance ()
  {
    if (theGlobalLogger == null)
      theGlobalLogger = GlobalInstanceImpl();

    return theGlobalLogger;
  }

  public void Register (Base_LoggerAppender theAppender,
    Level theMinLevel, Level theMaxLevel)
  {
    // Native registration runs first; if it throws, AddAppender is skipped and the list matches
    // what the native side accepted.
    RegisterImpl (theAppender, theMinLevel, theMaxLevel);
    AddAppender (theAppender);
  }

  public void Register (Base_LoggerAppender theAppender, Level theMinLevel)
  {
    RegisterImpl (theAppender, theMinLevel);
    AddAppender (theAppender);
  }

  public void Register (Base_LoggerAppender theAppender)
  {
    RegisterImpl (theAppender);
    AddAppender (theAppender);
  }

  /// <summary>
  /// List.Remove drops only the first matching entry, so an appender registered twice needs two
  /// Unregister calls to leave the list.
  /// </summary>
  public void Unregister (Base_LoggerAppender theAppender)
  {
    UnregisterImpl (theAppender);
    RemoveAppender (theAppender);
  }

}

}
