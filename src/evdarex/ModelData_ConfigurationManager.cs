/*
 * Wraps a native configuration manager above ModelData_BaseObject. The upcast pointer goes to the
 * base and the original stays in swigCPtr, and Dispose releases them from this class downward.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// The configurations (variants) of a scene graph element.
/// </summary>
public class ModelData_ConfigurationManager : ModelData_BaseObject {
  private HandleRef swigCPtr;

  public ModelData_ConfigurationManager(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_ConfigurationManager_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public new static HandleRef getCPtr(ModelData_ConfigurationManager obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          // This runs only while the wrapper still owns the object. Wrappers built with cMemoryOwn
          // false just drop their handle.
          EvdaRexCorePINVOKE.delete_ModelData_ConfigurationManager(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

}
