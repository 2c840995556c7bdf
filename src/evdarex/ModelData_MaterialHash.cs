/*
 * Hashes and compares ModelData_Material values through a native hasher object, so materials can
 * serve as keys in .NET dictionaries and sets through IEqualityComparer. Apply passes the
 * material's handle to the native hash and rethrows any pending native error. GetHashCode turns
 * that uint into an int, and Equals defers to ModelData_Material.IsEqual after handling shared
 * references and nulls.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>Helper for material hashing; use IsEqual as comparator</summary>
public class ModelData_MaterialHash : global::System.Collections.Generic.IEqualityComparer<ModelData_Material> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_MaterialHash(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_MaterialHash obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_MaterialHash() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    global::System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != global::System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_MaterialHash(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>Hashes a material</summary>
  public uint Apply(ModelData_Material theMaterial) {
    uint ret = EvdaRexCorePINVOKE.ModelData_MaterialHash_Apply(swigCPtr, ModelData_Material.getCPtr(theMaterial));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    return ret;
  }

  public bool Equals(ModelData_Material theObject1, ModelData_Material theObject2) {
      // This is also true when both arguments are null, so two nulls compare equal.
      if (System.Object.ReferenceEquals(theObject1, theObject2)) {
          return true;
      }
      // The object casts avoid any == overload. When exactly one side is null, the result is false
      // without a native call.
      if ((object)theObject1 == null || (object)theObject2 == null) {
          return false;
      }
      return theObject1.IsEqual(theObject2);
  }
  
  public int GetHashCode(ModelData_Material theObject) {
      uint h =  this.Apply(theObject);
      return (int)h;
  }

  public ModelData_MaterialHash() : this(EvdaRexCorePINVOKE.new_ModelData_MaterialHash(), true) {
  }

}

}
