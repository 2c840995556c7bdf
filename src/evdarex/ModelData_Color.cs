/*
 * Wraps a native RGBA colour. The two public constructors ask the native side for a new colour and
 * own it, while the pointer constructor adopts an existing one with the given ownership. Each
 * channel accessor makes a fresh native call through swigCPtr, so nothing is cached on the managed
 * side.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// An RGBA colour with float channels in [0, 1].
/// </summary>
public class ModelData_Color : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_Color(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Color obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Color() {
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
          EvdaRexCorePINVOKE.delete_ModelData_Color(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// The result is marked as owned, so the native colour is deleted when this wrapper is disposed
  /// or finalized.
  /// </summary>
  public ModelData_Color() : this(EvdaRexCorePINVOKE.new_ModelData_Color__SWIG_0(), true) {
  }

  /// <summary>
  /// The four channels are passed straight to the native constructor in R, G, B, A order. No range
  /// check is made here.
  /// </summary>
  public ModelData_Color(float theR, float theG, float theB, float theA) : this(EvdaRexCorePINVOKE.new_ModelData_Color__SWIG_1(theR, theG, theB, theA), true) {
  }

  /// <summary>
  /// Reads through swigCPtr on every call. After Dispose the handle is zero, so call this only on a
  /// live wrapper.
  /// </summary>
  public float R() {
    float ret = EvdaRexCorePINVOKE.ModelData_Color_R(swigCPtr);
    return ret;
  }

  public float G() {
    float ret = EvdaRexCorePINVOKE.ModelData_Color_G(swigCPtr);
    return ret;
  }

  public float B() {
    float ret = EvdaRexCorePINVOKE.ModelData_Color_B(swigCPtr);
    return ret;
  }

  public float A() {
    float ret = EvdaRexCorePINVOKE.ModelData_Color_A(swigCPtr);
    return ret;
  }

}

}
