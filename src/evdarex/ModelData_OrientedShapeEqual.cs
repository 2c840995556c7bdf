/*
 * Compares two shapes through a native oriented-equality function, adapted to IEqualityComparer so
 * it can serve .NET collections such as Dictionary or HashSet. Equals settles the reference and
 * null cases in managed code and sends the rest to Apply. GetHashCode borrows
 * ModelData_OrientedShapeHash, so equality and hashing both come from native functions.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_OrientedShapeEqual : System.Collections.Generic.IEqualityComparer<ModelData_Shape> {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_OrientedShapeEqual(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_OrientedShapeEqual obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_OrientedShapeEqual() {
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
          EvdaRexCorePINVOKE.delete_ModelData_OrientedShapeEqual(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public bool Equals(ModelData_Shape theShape1, ModelData_Shape theShape2) {
    // Two nulls, or the same wrapper twice, count as equal without a native call; exactly one null
    // is unequal.
    if (Object.ReferenceEquals(theShape1, theShape2)) {
      return true;
    } else if (theShape1 == null || theShape2 == null) {
      return false;
    } else {
      return Apply(theShape1, theShape2);
    }
  }

  public int GetHashCode(ModelData_Shape theShape) {
    // A new hasher, with its own native object, is created on every call.
    ModelData_OrientedShapeHash aHashFunc = new ModelData_OrientedShapeHash();
    // The unsigned hash is cast to int; in the default unchecked context a value such as
    // 4294967295 becomes -1.
    return (int)aHashFunc.Apply(theShape);
  }

  public bool Apply(ModelData_Shape theShape1, ModelData_Shape theShape2) {
    bool ret = EvdaRexCorePINVOKE.ModelData_OrientedShapeEqual_Apply(swigCPtr, ModelData_Shape.getCPtr(theShape1), ModelData_Shape.getCPtr(theShape2));
    return ret;
  }

  public ModelData_OrientedShapeEqual() : this(EvdaRexCorePINVOKE.new_ModelData_OrientedShapeEqual(), true) {
  }

}

}
