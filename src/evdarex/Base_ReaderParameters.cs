/*
 * Wraps a native set of reader options. Each flag has a getter that reads the native value and a
 * Set method that writes it, so DelayedConversion, ReadPMI, SaveExternalReferencePaths and
 * ReadDrawing each come as a pair. Writes take effect on the native object immediately, and the
 * wrapper caches nothing in managed code. None of these calls check the pending-exception slot, so
 * no native error is rethrown from them. The length unit can only be set, and it travels as the
 * enum's integer value.
 */
namespace evdarex {
using System;
using System.Runtime.InteropServices;

public class Base_ReaderParameters : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public Base_ReaderParameters(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(Base_ReaderParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~Base_ReaderParameters() {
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
          EvdaRexCorePINVOKE.delete_Base_ReaderParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public bool DelayedConversion() {
    // Reads the current native value on each call; the SWIG_0 suffix marks the getter overload of
    // the native accessor.
    bool ret = EvdaRexCorePINVOKE.Base_ReaderParameters_DelayedConversion__SWIG_0(swigCPtr);
    return ret;
  }

  public bool ReadPMI() {
    bool ret = EvdaRexCorePINVOKE.Base_ReaderParameters_ReadPMI__SWIG_0(swigCPtr);
    return ret;
  }

  public bool SaveExternalReferencePaths() {
    bool ret = EvdaRexCorePINVOKE.Base_ReaderParameters_SaveExternalReferencePaths__SWIG_0(swigCPtr);
    return ret;
  }

  public void SetLengthUnit(Base_LengthUnit LengthUnit) {
    // The enum is cast to its underlying int, so the native side receives the number, not the
    // name.
    EvdaRexCorePINVOKE.Base_ReaderParameters_SetLengthUnit(swigCPtr, (int)LengthUnit);
  }

  public bool ReadDrawing() {
    bool ret = EvdaRexCorePINVOKE.Base_ReaderParameters_ReadDrawing__SWIG_0(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Paired with DelayedConversion: a later call to that getter reads back the value written here
  /// from the same native object.
  /// </summary>
  public void SetDelayedConversion(bool theDC) {
    EvdaRexCorePINVOKE.Base_ReaderParameters_SetDelayedConversion(swigCPtr, theDC);
  }

  public void SetReadPMI(bool theReadPMI) {
    EvdaRexCorePINVOKE.Base_ReaderParameters_SetReadPMI(swigCPtr, theReadPMI);
  }

  public void SetSaveExternalReferencePaths(bool theSaveExternalReferencePaths) {
    EvdaRexCorePINVOKE.Base_ReaderParameters_SetSaveExternalReferencePaths(swigCPtr, theSaveExternalReferencePaths);
  }

  /// <summary>
  /// Like the other setters, it returns nothing and reports no failure to the caller.
  /// </summary>
  public void SetReadDrawing(bool theReadDrawing) {
    EvdaRexCorePINVOKE.Base_ReaderParameters_SetReadDrawing(swigCPtr, theReadDrawing);
  }

}

}
