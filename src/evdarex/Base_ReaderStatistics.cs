/*
 * Wraps native statistics from a read and exposes them through two nested iterators. ErrorIterator
 * walks the import errors and MissingExternalReferencesIterator walks the missing external
 * references. Each iterator is built from a statistics object and owns its own native iterator.
 * Callers loop by calling Next while HasNext is true. The two Next methods handle ownership
 * differently: errors are returned as non-owning wrappers, while missing references are returned
 * as owning wrappers. All three classes free their native memory through the same owner-flag
 * Dispose pattern.
 */
namespace evdarex {
using System;
using System.Runtime.InteropServices;

public class Base_ReaderStatistics : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Base_ReaderStatistics(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(Base_ReaderStatistics obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_ReaderStatistics() {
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
          EvdaRexCorePINVOKE.delete_Base_ReaderStatistics(swigCPtr);
        }
        // Clearing the handle after delete makes later Dispose or finalizer calls do nothing.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public class ErrorIterator : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public ErrorIterator(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(Base_ReaderStatistics.ErrorIterator obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~ErrorIterator() {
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
            EvdaRexCorePINVOKE.delete_Base_ReaderStatistics_ErrorIterator(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    /// <summary>
    /// The native iterator is created from the statistics handle; if the native side records an
    /// error, the constructor throws after the wrapper has been set up.
    /// </summary>
    public ErrorIterator(Base_ReaderStatistics theStatistics) : this(EvdaRexCorePINVOKE.new_Base_ReaderStatistics_ErrorIterator(Base_ReaderStatistics.getCPtr(theStatistics)), true) {
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    /// <summary>
    /// Reads native state on each call; the wrapper does no bounds tracking of its own.
    /// </summary>
    public bool HasNext() {
      bool ret = EvdaRexCorePINVOKE.Base_ReaderStatistics_ErrorIterator_HasNext(swigCPtr);
      return ret;
    }

    public Base_ImportError Next() {
      // Ownership flag false: disposing the returned error never deletes its native object, so its
      // lifetime is left to the native side.
      Base_ImportError ret = new Base_ImportError(EvdaRexCorePINVOKE.Base_ReaderStatistics_ErrorIterator_Next(swigCPtr), false);
      return ret;
    }

  }

  public class MissingExternalReferencesIterator : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public MissingExternalReferencesIterator(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(Base_ReaderStatistics.MissingExternalReferencesIterator obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~MissingExternalReferencesIterator() {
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
            EvdaRexCorePINVOKE.delete_Base_ReaderStatistics_MissingExternalReferencesIterator(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    /// <summary>
    /// Built from the statistics handle like ErrorIterator, with the same check for a pending
    /// native error right after construction.
    /// </summary>
    public MissingExternalReferencesIterator(Base_ReaderStatistics theReaderStats) : this(EvdaRexCorePINVOKE.new_Base_ReaderStatistics_MissingExternalReferencesIterator(Base_ReaderStatistics.getCPtr(theReaderStats)), true) {
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    public bool HasNext() {
      bool ret = EvdaRexCorePINVOKE.Base_ReaderStatistics_MissingExternalReferencesIterator_HasNext(swigCPtr);
      return ret;
    }

    public Base_MissingExternalReference Next() {
      // Ownership flag true, unlike ErrorIterator.Next: each returned reference owns its native
      // object and deletes it on disposal.
      Base_MissingExternalReference ret = new Base_MissingExternalReference(EvdaRexCorePINVOKE.Base_ReaderStatistics_MissingExternalReferencesIterator_Next(swigCPtr), true);
      return ret;
    }

  }

  /// <summary>
  /// Creates a new native statistics object owned by this wrapper.
  /// </summary>
  public Base_ReaderStatistics() : this(EvdaRexCorePINVOKE.new_Base_ReaderStatistics(), true) {
  }

}

}
