/*
 * Wraps a native shape and maps managed equality and hashing onto native comparisons. A nested
 * Iterator yields shapes from a given shape, optionally limited to one ModelData_ShapeType.
 * Reversed and Oriented return new owning shapes. Body and list wrappers pass their upcast pointer
 * into this class and call its Dispose last.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Shape : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_Shape(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Shape obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_Shape() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    GC.SuppressFinalize(this);
  }

  /// <summary>
  /// The lock, the zero-handle test and the early clearing of swigCMemOwn mean that repeat calls,
  /// from Dispose or the finalizer, free the native shape at most once.
  /// </summary>
  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Shape(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// The hash comes from ModelData_OrientedShapeHash applied to this shape, with the result cast to
  /// int.
  /// </summary>
  public override int GetHashCode() {
    ModelData_OrientedShapeHash anOrientedShapeHash = new ModelData_OrientedShapeHash();
    return (int)anOrientedShapeHash.Apply(this);
  }

  /// <summary>
  /// Builds a new native shape from theOther, and the new wrapper owns it.
  /// </summary>
  public ModelData_Shape(ModelData_Shape theOther) : this(EvdaRexCorePINVOKE.new_ModelData_Shape__SWIG_0(ModelData_Shape.getCPtr(theOther)), true) {
  }

  public ModelData_ShapeType Type() {
    ModelData_ShapeType ret = (ModelData_ShapeType)EvdaRexCorePINVOKE.ModelData_Shape_Type(swigCPtr);
    return ret;
  }

  public ModelData_ShapeOrientation Orientation() {
    ModelData_ShapeOrientation ret = (ModelData_ShapeOrientation)EvdaRexCorePINVOKE.ModelData_Shape_Orientation(swigCPtr);
    return ret;
  }

  public ModelData_Shape Reversed() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Shape_Reversed(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Shape(cPtr, true);
  }

  public ModelData_Shape Oriented(ModelData_ShapeOrientation theOrientation) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Shape_Oriented(swigCPtr, (int)theOrientation);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Shape(cPtr, true);
  }

  /// <summary>
  /// Marked obsolete, so calls compile with a warning, but the native nullify still runs.
  /// </summary>
  [Obsolete("Deprecated. Use 'object = null' instead of 'object.Nullify()'.")]
  public void Nullify() {
    EvdaRexCorePINVOKE.ModelData_Shape_Nullify(swigCPtr);
  }

  [Obsolete("Deprecated. Use 'object != null' instead of 'object.IsNull()'.")]
  public bool IsNull() {
    bool ret = EvdaRexCorePINVOKE.ModelData_Shape_IsNull(swigCPtr);
    return ret;
  }

  /// <summary>
  /// IsEqual and IsSame are separate native comparisons, and Equals is built on IsEqual only.
  /// </summary>
  public bool IsEqual(ModelData_Shape theOther) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Shape_IsEqual(swigCPtr, ModelData_Shape.getCPtr(theOther));
    return ret;
  }

  public bool IsSame(ModelData_Shape theOther) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Shape_IsSame(swigCPtr, ModelData_Shape.getCPtr(theOther));
    return ret;
  }

  /// <summary>
  /// Reference identity short-circuits to true. A null or non-shape argument gives false, and any
  /// other shape is compared with IsEqual.
  /// </summary>
  public override bool Equals(object o) {
    if (o == this)
      return true;

    ModelData_Shape asShape = o as ModelData_Shape;
    return (asShape != null) ? this.IsEqual(asShape) : false;
  }

  /// <summary>
  /// Holds its own native handle and owner flag, separate from the shape it iterates.
  /// </summary>
  public class Iterator : IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public Iterator(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_Shape.Iterator obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~Iterator() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_Shape_Iterator(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    public Iterator(ModelData_Shape theShape) : this(EvdaRexCorePINVOKE.new_ModelData_Shape_Iterator__SWIG_0(ModelData_Shape.getCPtr(theShape)), true) {
    }

    /// <summary>
    /// This overload also sends theType as its int value.
    /// </summary>
    public Iterator(ModelData_Shape theShape, ModelData_ShapeType theType) : this(EvdaRexCorePINVOKE.new_ModelData_Shape_Iterator__SWIG_1(ModelData_Shape.getCPtr(theShape), (int)theType), true) {
    }

    /// <summary>
    /// Call HasNext before each Next; Next maps a zero pointer to null and otherwise returns a new
    /// owning shape.
    /// </summary>
    public bool HasNext() {
      bool ret = EvdaRexCorePINVOKE.ModelData_Shape_Iterator_HasNext(swigCPtr);
      return ret;
    }

    public ModelData_Shape Next() {
      IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Shape_Iterator_Next(swigCPtr);
      return (cPtr == IntPtr.Zero) ? null : new ModelData_Shape(cPtr, true);
    }
  }

}
}
