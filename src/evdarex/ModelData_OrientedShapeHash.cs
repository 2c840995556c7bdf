/*
 * Hashes a shape through a native oriented-hash function and exposes it as an IEqualityComparer.
 * GetHashCode casts the unsigned native hash to int. Equals defers to a new
 * ModelData_OrientedShapeEqual, so this class and that one agree on hashing and equality when
 * either is used as a collection comparer.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_OrientedShapeHash : System.Collections.Generic.IEqualityComparer<ModelData_Shape> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_OrientedShapeHash(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_OrientedShapeHash obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_OrientedShapeHash() {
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
          EvdaRexCorePINVOKE.delete_ModelData_OrientedShapeHash(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public bool Equals(ModelData_Shape theShape1, ModelData_Shape theShape2) {
    // The same reference, including two nulls, is equal and exactly one null is unequal; only two
    // distinct non-null shapes reach the native comparison.
    if (Object.ReferenceEquals(theShape1, theShape2)) {
      return true;
    } else if (theShape1 == null || theShape2 == null) {
      return false;
    } else {
      return new ModelData_OrientedShapeEqual().Apply(theShape1, theShape2);
    }
  }

  public int GetHashCode(ModelData_Shape theShape) {
    // Values above int.MaxValue wrap to negative under unchecked conversion; for example,
    // 2147483648 becomes -2147483648.
    return (int)Apply(theShape);
  }

  public uint Apply(ModelData_Shape theShape) {
    uint ret = EvdaRexCorePINVOKE.ModelData_OrientedShapeHash_Apply(swigCPtr, ModelData_Shape.getCPtr(theShape));
    return ret;
  }

  public ModelData_OrientedShapeHash() : this(EvdaRexCorePINVOKE.new_ModelData_OrientedShapeHash(), true) {
  }

}

}
