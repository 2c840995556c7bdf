/*
 * Hashes and compares ModelData_MaterialObject values for .NET hashed collections through a native
 * hasher object. GetHashCode reinterprets the native uint hash from Apply as an int. Equals
 * settles shared references and nulls locally, and otherwise asks
 * ModelData_MaterialObject.IsEqual.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>Helper for material hashing; use IsEqual as comparator</summary>
public class ModelData_MaterialObjectHash : global::System.Collections.Generic.IEqualityComparer<ModelData_MaterialObject> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_MaterialObjectHash(global::System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_MaterialObjectHash obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_MaterialObjectHash() {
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
          EvdaRexCorePINVOKE.delete_ModelData_MaterialObjectHash(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>Hashes a material</summary>
  public uint Apply(ModelData_MaterialObject theMaterial) {
    uint ret = EvdaRexCorePINVOKE.ModelData_MaterialObjectHash_Apply(swigCPtr, ModelData_MaterialObject.getCPtr(theMaterial));
    return ret;
  }

  public bool Equals(ModelData_MaterialObject theObject1, ModelData_MaterialObject theObject2) {
      // This also returns true for two nulls, so the null check below only sees the case where
      // exactly one side is null.
      if (System.Object.ReferenceEquals(theObject1, theObject2)) {
          return true;
      }
      if ((object)theObject1 == null || (object)theObject2 == null) {
          return false;
      }
      return theObject1.IsEqual(theObject2);
  }
  
  public int GetHashCode(ModelData_MaterialObject theObject) {
      uint h =  this.Apply(theObject);
      // Large uint hashes wrap to negative ints under the default unchecked cast; dictionaries
      // accept negative hash codes.
      return (int)h;
  }

  public ModelData_MaterialObjectHash() : this(EvdaRexCorePINVOKE.new_ModelData_MaterialObjectHash(), true) {
  }

}

}
