/*
 * Reads the three double coordinates of a native triple and is the base of ModelData_XYZ; each
 * instance wraps a pointer whose ownership flag the creator chooses.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A coordinate triple of doubles.
/// </summary>
public class ModelData_XYZd : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_XYZd(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_XYZd obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_XYZd() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// When reached from ModelData_XYZ the shared flag is already cleared, so this only resets this
  /// class's own handle.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_XYZd(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Each coordinate is read from native memory on every call; after Dispose the handle is zero and
  /// a null pointer is passed.
  /// </summary>
  public double X() {
    double ret = EvdaRexCorePINVOKE.ModelData_XYZd_X(swigCPtr);
    return ret;
  }

  public double Y() {
    double ret = EvdaRexCorePINVOKE.ModelData_XYZd_Y(swigCPtr);
    return ret;
  }

  public double Z() {
    double ret = EvdaRexCorePINVOKE.ModelData_XYZd_Z(swigCPtr);
    return ret;
  }

}

}
