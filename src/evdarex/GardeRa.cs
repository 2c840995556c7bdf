/*
 * Wraps native model-data objects as C# classes whose methods forward a HandleRef to functions in
 * EvdaRexCorePINVOKE: textures, a file-texture hasher, 3D and 2D hyperbolas, an index array and
 * poly vertex sets. Each wrapper keeps its native pointer in swigCPtr and relies on a swigCMemOwn
 * flag to decide whether it must delete that object. A derived class hands its base constructor a
 * pointer converted by an Upcast call and keeps the original pointer for its own calls. Disposal
 * runs from the most derived class down to the base, and each level deletes only while it owns the
 * object.
 */
namespace evdarex {
 
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Texture wrapper; its type, its parameters, a visitor and equality checks are all answered by
/// native calls on swigCPtr.
/// </summary>
public class ModelData_Texture : ModelData_BaseObject {
  /// <summary>
  /// The HandleRef also references this wrapper, so the wrapper stays reachable while a native call
  /// using the handle is still running.
  /// </summary>
  private HandleRef swigCPtr;

  /// <summary>
  /// The base receives the upcast pointer while this class keeps cPtr itself, so each level of the
  /// hierarchy calls native code with the pointer its own functions expect.
  /// </summary>
  public ModelData_Texture(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Texture_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null wrapper becomes a zero handle, so passing null to any method here sends a null native
  /// pointer rather than throwing in C#.
  /// </summary>
  public static HandleRef getCPtr(ModelData_Texture obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Runs under a lock on the wrapper so two threads cannot both pass the ownership check and
  /// delete the same native object.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          // The flag is cleared before the delete, so the object is deleted at most once even if
          // Dispose runs again.
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Texture(swigCPtr);
        }
        // A zeroed handle makes later Dispose calls skip the block, though base.Dispose is still
        // reached each time.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // Called whether or not this level held a pointer, so the base can release its own state
      // too.
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// The native side returns an int, which is cast straight to the enum without any range check.
  /// </summary>
  public ModelData_TextureType Type() {
    ModelData_TextureType ret = (ModelData_TextureType)EvdaRexCorePINVOKE.ModelData_Texture_Type(swigCPtr);
    return ret;
  }

  public void SetType(ModelData_TextureType theType) {
    EvdaRexCorePINVOKE.ModelData_Texture_SetType(swigCPtr, (int)theType);
  }

  public ModelData_TextureParameters Parameters() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Texture_Parameters(swigCPtr);
    // A zero pointer gives null; any other pointer is wrapped with ownership, so disposing the
    // result deletes that native object.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_TextureParameters(cPtr, true);
  }

  public void SetParameters(ModelData_TextureParameters theParameters) {
    EvdaRexCorePINVOKE.ModelData_Texture_SetParameters(swigCPtr, ModelData_TextureParameters.getCPtr(theParameters));
  }

  public void Accept(ModelData_TextureVisitor theVisitor) {
    EvdaRexCorePINVOKE.ModelData_Texture_Accept(swigCPtr, ModelData_TextureVisitor.getCPtr(theVisitor));
    // A pending exception is thrown here, only after the native call has returned, so native state
    // may already reflect the partial call.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// A null argument is sent as a zero handle through getCPtr.
  /// </summary>
  public bool IsEqual(ModelData_Texture theT) {
    bool ret = EvdaRexCorePINVOKE.ModelData_Texture_IsEqual(swigCPtr, ModelData_Texture.getCPtr(theT));
    return ret;
  }
}

/// <summary>
/// Texture that is built from a file path, with an optional texture type and parameters.
/// </summary>
public class ModelData_FileTexture : ModelData_Texture {
  private HandleRef swigCPtr;

  public ModelData_FileTexture(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_FileTexture_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_FileTexture obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_FileTexture(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// The private constructor backing the parameterless public one; the new wrapper owns its native
  /// object.
  /// </summary>
  private ModelData_FileTexture(ModelData_BaseObject.initialized arg0) : this(EvdaRexCorePINVOKE.new_ModelData_FileTexture__SWIG_0(ModelData_BaseObject.initialized.getCPtr(arg0)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Every public constructor passes true for ownership and then checks for a pending native
  /// exception, so a failed construction throws instead of returning a wrapper.
  /// </summary>
  public ModelData_FileTexture(Base_UTF16String theFilePath) : this(EvdaRexCorePINVOKE.new_ModelData_FileTexture__SWIG_1(Base_UTF16String.getCPtr(theFilePath)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_FileTexture(Base_UTF16String theFilePath, ModelData_TextureType theTextureType) : this(EvdaRexCorePINVOKE.new_ModelData_FileTexture__SWIG_2(Base_UTF16String.getCPtr(theFilePath), (int)theTextureType), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// theParameters may be null, in which case a zero handle is passed.
  /// </summary>
  public ModelData_FileTexture(Base_UTF16String theFilePath, ModelData_TextureType theTextureType, ModelData_TextureParameters theParameters) : this(EvdaRexCorePINVOKE.new_ModelData_FileTexture__SWIG_3(Base_UTF16String.getCPtr(theFilePath), (int)theTextureType, ModelData_TextureParameters.getCPtr(theParameters)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// The returned string wrapper owns its native object and is not checked for a zero pointer.
  /// </summary>
  public Base_UTF16String FilePath() {
    Base_UTF16String ret = new Base_UTF16String(EvdaRexCorePINVOKE.ModelData_FileTexture_FilePath(swigCPtr), true);
    return ret;
  }

  public void SetFilePath(Base_UTF16String theFilePath) {
    EvdaRexCorePINVOKE.ModelData_FileTexture_SetFilePath(swigCPtr, Base_UTF16String.getCPtr(theFilePath));
    // Setting the path can raise a pending native exception, unlike the getters.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Static: calls native code without any instance pointer.
  /// </summary>
  public static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_FileTexture_GetTypeId();
    return ret;
  }

  public static ModelData_FileTexture Cast(ModelData_Texture theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_FileTexture_Cast(ModelData_Texture.getCPtr(theBase));
    // Returns null when the native cast yields zero, so callers must test the result before use; a
    // non-null result owns its pointer.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_FileTexture(cPtr, true);
  }

  /// <summary>
  /// Chains through the private constructor with a fresh ModelData_BaseObject.initialized instance.
  /// </summary>
  public ModelData_FileTexture() : this(new ModelData_BaseObject.initialized()) {
  }
}

/// <summary>
/// Stand-alone disposable wrapper with no base class: it holds its own ownership flag and
/// finalizer.
/// </summary>
public class ModelData_FileTextureHash : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_FileTextureHash(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_FileTextureHash obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// The finalizer passes false, but Dispose ignores the flag and still deletes an owned native
  /// object from the finalizer thread.
  /// </summary>
  ~ModelData_FileTextureHash() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    // Suppressing finalization after an explicit Dispose means the finalizer will not run for this
    // object.
    System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_FileTextureHash(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// Returns the uint the native function computes for the texture; a null texture is sent as a
  /// zero handle.
  /// </summary>
  public uint Apply(ModelData_FileTexture theTexture) {
    uint ret = EvdaRexCorePINVOKE.ModelData_FileTextureHash_Apply(swigCPtr, ModelData_FileTexture.getCPtr(theTexture));
    return ret;
  }

  public ModelData_FileTextureHash() : this(EvdaRexCorePINVOKE.new_ModelData_FileTextureHash(), true) {
  }
}

/// <summary>
/// 3D hyperbola built on a placement, with major and minor radii read back from native code.
/// </summary>
public class ModelData_Hyperbola : ModelData_Conic {
  private HandleRef swigCPtr;

  public ModelData_Hyperbola(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Hyperbola_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Hyperbola obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Hyperbola(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// The radii are passed through unchecked; a pending native exception from construction is thrown
  /// here.
  /// </summary>
  public ModelData_Hyperbola(ModelData_Axis2Placement thePosition, double theMajorRadius, double theMinorRadius) : this(EvdaRexCorePINVOKE.new_ModelData_Hyperbola(ModelData_Axis2Placement.getCPtr(thePosition), theMajorRadius, theMinorRadius), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public double MajorRadius() {
    double ret = EvdaRexCorePINVOKE.ModelData_Hyperbola_MajorRadius(swigCPtr);
    return ret;
  }

  public double MinorRadius() {
    double ret = EvdaRexCorePINVOKE.ModelData_Hyperbola_MinorRadius(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Takes any curve wrapper and returns null when the native cast yields zero.
  /// </summary>
  public static ModelData_Hyperbola Cast(ModelData_Curve theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Hyperbola_Cast(ModelData_Curve.getCPtr(theBase));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Hyperbola(cPtr, true);
  }
}

/// <summary>
/// 2D counterpart of ModelData_Hyperbola, built on a 2D placement and derived from
/// ModelData_Conic2d.
/// </summary>
public class ModelData_Hyperbola2d : ModelData_Conic2d {
  private HandleRef swigCPtr;

  public ModelData_Hyperbola2d(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Hyperbola2d_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_Hyperbola2d obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Hyperbola2d(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_Hyperbola2d(ModelData_Axis2Placement2d thePosition, double theMajorRadius, double theMinorRadius) : this(EvdaRexCorePINVOKE.new_ModelData_Hyperbola2d(ModelData_Axis2Placement2d.getCPtr(thePosition), theMajorRadius, theMinorRadius), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public double MajorRadius() {
    double ret = EvdaRexCorePINVOKE.ModelData_Hyperbola2d_MajorRadius(swigCPtr);
    return ret;
  }

  public double MinorRadius() {
    double ret = EvdaRexCorePINVOKE.ModelData_Hyperbola2d_MinorRadius(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Same null-on-zero rule as the 3D Cast, but the argument is a 2D curve.
  /// </summary>
  public static ModelData_Hyperbola2d Cast(ModelData_Curve2d theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Hyperbola2d_Cast(ModelData_Curve2d.getCPtr(theBase));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Hyperbola2d(cPtr, true);
  }
}

/// <summary>
/// Disposable wrapper over a native array of int values, read by unsigned index.
/// </summary>
public class ModelData_IndexArray : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_IndexArray(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_IndexArray obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_IndexArray() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    System.GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_IndexArray(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  /// <summary>
  /// The parameterless constructor takes ownership of the newly created native array.
  /// </summary>
  public ModelData_IndexArray() : this(EvdaRexCorePINVOKE.new_ModelData_IndexArray(), true) {
  }

  public uint Size() {
    uint ret = EvdaRexCorePINVOKE.ModelData_IndexArray_Size(swigCPtr);
    return ret;
  }

  /// <summary>
  /// The index is passed to native code without any bounds check on this side.
  /// </summary>
  public int Element(uint theIndex) {
    int ret = EvdaRexCorePINVOKE.ModelData_IndexArray_Element(swigCPtr, theIndex);
    return ret;
  }

  /// <summary>
  /// Same signature as Element, and also unchecked on this side.
  /// </summary>
  public int Access(uint theIndex) {
    int ret = EvdaRexCorePINVOKE.ModelData_IndexArray_Access(swigCPtr, theIndex);
    return ret;
  }
}

/// <summary>
/// Adds no members of its own: it only carries its pointer and ownership through disposal and acts
/// as the common base for Cast.
/// </summary>
public class ModelData_PolyShape : ModelData_BaseObject {
  private HandleRef swigCPtr;

  public ModelData_PolyShape(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_PolyShape_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_PolyShape obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_PolyShape(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

}

/// <summary>
/// Vertex set whose coordinates, colors, counts and appearance all come from native calls.
/// </summary>
public class ModelData_PolyVertexSet : ModelData_PolyShape {
  private HandleRef swigCPtr;

  public ModelData_PolyVertexSet(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_PolyVertexSet_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_PolyVertexSet obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_PolyVertexSet(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// A null appearance is passed as a zero handle.
  /// </summary>
  public void SetAppearance(ModelData_Appearance theAppearance) {
    EvdaRexCorePINVOKE.ModelData_PolyVertexSet_SetAppearance(swigCPtr, ModelData_Appearance.getCPtr(theAppearance));
  }

  public ModelData_Appearance Appearance() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_PolyVertexSet_Appearance(swigCPtr);
    // Null when no appearance comes back; otherwise the result owns its native object.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Appearance(cPtr, true);
  }

  /// <summary>
  /// Every call wraps the returned pointer in a new owning ModelData_Point with no zero check, so
  /// callers should keep the index below NumberOfVertices.
  /// </summary>
  public ModelData_Point Coordinate(int theVertexIndex) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_PolyVertexSet_Coordinate(swigCPtr, theVertexIndex);
    return new ModelData_Point(cPtr, true);
  }

  public bool HasColors() {
    bool ret = EvdaRexCorePINVOKE.ModelData_PolyVertexSet_HasColors(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Colors have their own count, NumberOfColors, and HasColors can be tested before reading them.
  /// </summary>
  public ModelData_Color Color(int theIndex) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_PolyVertexSet_Color(swigCPtr, theIndex);
    return new ModelData_Color(cPtr, true);
  }

  /// <summary>
  /// Returned as int to match the int index that Coordinate takes.
  /// </summary>
  public int NumberOfVertices() {
    int ret = EvdaRexCorePINVOKE.ModelData_PolyVertexSet_NumberOfVertices(swigCPtr);
    return ret;
  }

  public int NumberOfColors() {
    int ret = EvdaRexCorePINVOKE.ModelData_PolyVertexSet_NumberOfColors(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Answered by native code on its own, not worked out here from the counts.
  /// </summary>
  public bool IsEmpty() {
    bool ret = EvdaRexCorePINVOKE.ModelData_PolyVertexSet_IsEmpty(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Returns null when the native cast yields zero; a non-null result owns its pointer.
  /// </summary>
  public static ModelData_PolyVertexSet Cast(ModelData_PolyShape theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_PolyVertexSet_Cast(ModelData_PolyShape.getCPtr(theBase));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_PolyVertexSet(cPtr, true);
  }

}

}
