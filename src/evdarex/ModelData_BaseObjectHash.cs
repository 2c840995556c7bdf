/*
 * Lets ModelData_BaseObject values act as keys in .NET hashed collections. GetHashCode asks a
 * native hasher through Apply, and Equals relies on each object's own IsEqual. The native hasher
 * is deleted by Dispose or by the finalizer when this wrapper owns it.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {
public class ModelData_BaseObjectHash : System.Collections.Generic.IEqualityComparer< ModelData_BaseObject > {
  private HandleRef swigCPtr;
  /// <summary>
  /// True only while this wrapper must delete the native hasher; Dispose clears it before deleting,
  /// so the delete runs once.
  /// </summary>
  protected bool swigCMemOwn;

  public ModelData_BaseObjectHash(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_BaseObjectHash obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_BaseObjectHash() {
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
          EvdaRexCorePINVOKE.delete_ModelData_BaseObjectHash(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public uint Apply(ModelData_BaseObject theValue) {
    uint ret = EvdaRexCorePINVOKE.ModelData_BaseObjectHash_Apply(swigCPtr, ModelData_BaseObject.getCPtr(theValue));
    return ret;
  }

  public bool Equals(ModelData_BaseObject theObject1, ModelData_BaseObject theObject2) {
    // The same reference, including two nulls, counts as equal; after that a single null is
    // unequal, so IsEqual never sees null.
    if ((object) theObject1 == (object) theObject2) return true;
    if (theObject1 == null || theObject2 == null) return false;
    else return theObject1.IsEqual(theObject2);
  }

  public int GetHashCode(ModelData_BaseObject theObject) {
    uint ret = Apply(theObject);
    // In C#'s default unchecked context the cast keeps the bits, so a native hash of 4294967295
    // becomes -1.
    return (int) ret;
  }

  public ModelData_BaseObjectHash() : this(EvdaRexCorePINVOKE.new_ModelData_BaseObjectHash(), true) {
  }

}
}
