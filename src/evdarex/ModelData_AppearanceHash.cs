/*
 * Adapts the native appearance hash to IEqualityComparer<ModelData_Appearance>, so .NET
 * dictionaries and sets can key appearances by native equality instead of reference. GetHashCode
 * forwards to native Apply, and Equals forwards to ModelData_Appearance.IsEqual after the
 * same-reference and null cases are handled.
 */
namespace evdarex {
using System.Runtime.InteropServices;

public class ModelData_AppearanceHash : System.Collections.Generic.IEqualityComparer<ModelData_Appearance> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_AppearanceHash(System.IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_AppearanceHash obj) {
    return (obj == null) ? new HandleRef(null, System.IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_AppearanceHash() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != System.IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_AppearanceHash(swigCPtr);
        }
        swigCPtr = new HandleRef(null, System.IntPtr.Zero);
      }
    }
  }

  public uint Apply(ModelData_Appearance theAppearance) {
    uint ret = EvdaRexCorePINVOKE.ModelData_AppearanceHash_Apply(swigCPtr, ModelData_Appearance.getCPtr(theAppearance));
    return ret;
  }

  public bool Equals(ModelData_Appearance theObject1, ModelData_Appearance theObject2) {
    // Two nulls match through the reference check; a single null returns false without any native
    // call.
    if (theObject1 == theObject2) return true;
    if (theObject1 == null || theObject2 == null) return false;
    return theObject1.IsEqual(theObject2);
  }

  /// <summary>
  /// The uint is reinterpreted as int, so large hashes become negative, which dictionaries accept.
  /// </summary>
  public int GetHashCode(ModelData_Appearance theObject) {
    uint hashCode = this.Apply(theObject);
    return (int)hashCode;
  }

  public ModelData_AppearanceHash() : this(EvdaRexCorePINVOKE.new_ModelData_AppearanceHash(), true) {
  }
}
}
