/*
 * Wraps a native 3D vector of floats: the parameterless and three-coordinate constructors allocate
 * a new native vector owned by the wrapper, and X, Y and Z read it back through native calls.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// A 3D vector of floats held by the native side.
/// </summary>
public class ModelData_Vectorf : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_Vectorf(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Vectorf obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Vectorf() {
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
          EvdaRexCorePINVOKE.delete_ModelData_Vectorf(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Allocates a default native vector and takes ownership, so Dispose or the finalizer deletes it.
  /// </summary>
  public ModelData_Vectorf() : this(EvdaRexCorePINVOKE.new_ModelData_Vectorf__SWIG_0(), true) {
  }

  /// <summary>
  /// The three floats go straight to native code; ownership stays with this wrapper.
  /// </summary>
  public ModelData_Vectorf(float theX, float theY, float theZ) : this(EvdaRexCorePINVOKE.new_ModelData_Vectorf__SWIG_1(theX, theY, theZ), true) {
  }

  /// <summary>
  /// Each accessor makes a fresh native call; after Dispose the handle is zero and a null pointer
  /// is passed.
  /// </summary>
  public float X() {
    float ret = EvdaRexCorePINVOKE.ModelData_Vectorf_X(swigCPtr);
    return ret;
  }

  public float Y() {
    float ret = EvdaRexCorePINVOKE.ModelData_Vectorf_Y(swigCPtr);
    return ret;
  }

  public float Z() {
    float ret = EvdaRexCorePINVOKE.ModelData_Vectorf_Z(swigCPtr);
    return ret;
  }

}

}
