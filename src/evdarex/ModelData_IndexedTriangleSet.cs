/*
 * Wraps a native triangle-set object in a managed class. Each instance member ends in a call to a
 * matching EvdaRexCorePINVOKE entry point with the held native pointer. Queries return plain ints
 * and bools, or wrap a newly returned native pointer in a managed point, vector, color or 2D point
 * that owns it. Data goes in through the Add* methods. Their list overloads call native code and
 * then rethrow any pending native exception. Their array overloads first wrap each array in a list
 * object and delegate to the list overload with the same arity.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

/// <summary>
/// Managed handle for one native object. It reaches the shared base-class behaviour through
/// ModelData_PolyVertexSet, and keeps its own pointer for the calls declared here.
/// </summary>
public class ModelData_IndexedTriangleSet : ModelData_PolyVertexSet {
  /// <summary>
  /// Native pointer as this class uses it. The HandleRef names this wrapper as its owner, so the
  /// wrapper stays reachable for the length of each native call. Dispose resets it to a zero
  /// handle, which is how a repeated Dispose recognises that the work is done.
  /// </summary>
  private HandleRef swigCPtr;

  /// <summary>
  /// The base class is handed the pointer after conversion by
  /// ModelData_IndexedTriangleSet_SWIGUpcast, while this class keeps the unconverted cPtr for its
  /// own calls. cMemoryOwn decides whether Dispose deletes the native object; pass false for a
  /// pointer that some other owner will free.
  /// </summary>
  public ModelData_IndexedTriangleSet(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// Lets other wrappers pass this object to native calls. A null argument yields a zero handle
  /// instead of throwing, so native code receives a null pointer.
  /// </summary>
  public static HandleRef getCPtr(ModelData_IndexedTriangleSet obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    // Locking on the instance keeps two threads disposing the same wrapper from both seeing a live
    // handle and deleting the native object twice.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        // The ownership flag is cleared before the native delete. Even if the delete throws, a
        // later Dispose will not try to free the same object again.
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_IndexedTriangleSet(swigCPtr);
        }
        // The handle is zeroed whether or not this wrapper owned the object, so later native calls
        // through this wrapper receive a null pointer.
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      // The base is disposed on every call, including one after the handle has already been
      // cleared, so the base keeps its own guard against double release.
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Backs the public parameterless constructor: the marker object selects the native constructor,
  /// and the wrapper takes ownership (true) of what it returns.
  /// </summary>
  private ModelData_IndexedTriangleSet( ModelData_BaseObject.initialized arg0) : this(EvdaRexCorePINVOKE.new_ModelData_IndexedTriangleSet( ModelData_BaseObject.initialized.getCPtr(arg0)), true) {
    // Native failures are parked as a pending exception rather than thrown across the native
    // boundary. Checking right after the call surfaces them here, before a half-built wrapper is
    // used.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_NumberOfFaces")]
  public int NumberOfFaces() {
    int ret = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_NumberOfFaces(swigCPtr);
    return ret;
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_NumberOfNormals")]
  public int NumberOfNormals() {
    int ret = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_NumberOfNormals(swigCPtr);
    return ret;
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_NumberOfUVCoordinates")]
  public int NumberOfUVCoordinates() {
    int ret = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_NumberOfUVCoordinates(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Addresses a coordinate by one vertex index. The overload below addresses it by face and vertex
  /// slot. Both hand back a new ModelData_Point that owns the returned native pointer, so disposing
  /// it frees only that result.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806", Justification = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_Coordinate__SWIG_0_0 creates an object within unmanaged code")]
  public ModelData_Point Coordinate(int theVertexIndex) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_Coordinate__SWIG_0_0(swigCPtr, theVertexIndex);
    return new ModelData_Point(cPtr, true);
  }

  /// <summary>
  /// Same result type as the single-index overload, but the position is resolved from a face number
  /// and a slot within that face.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806", Justification = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_Coordinate__SWIG_1 creates an object within unmanaged code")]
  public ModelData_Point Coordinate(int theFace, int theVertexSlot) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_Coordinate__SWIG_1(swigCPtr, theFace, theVertexSlot);
    return new ModelData_Point(cPtr, true);
  }

  /// <summary>
  /// Gives the index that Coordinate(theFace, theVertexSlot) resolves through. For any face and
  /// slot, Coordinate(CoordinateIndex(f, s)) therefore names the same entry as Coordinate(f, s).
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_CoordinateIndex")]
  public int CoordinateIndex(int theFace, int theVertexSlot) {
    int ret = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_CoordinateIndex(swigCPtr, theFace, theVertexSlot);
    return ret;
  }

  /// <summary>
  /// Unlike most accessors, it wraps the native result inline, and the resulting vector owns it
  /// (true). No pending-exception check follows, so a native failure does not surface here.
  /// </summary>
  public ModelData_Vectorf FaceNormal(int theFace) {
    ModelData_Vectorf ret = new ModelData_Vectorf(EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_FaceNormal(swigCPtr, theFace), true);
    return ret;
  }

  /// <summary>
  /// The shown code does not gate VertexNormal, Normal or NormalIndex on this result; callers that
  /// depend on normals should check it first.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_HasNormals")]
  public bool HasNormals() {
    bool ret = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_HasNormals(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Face-and-slot lookup of a normal. The returned ModelData_Vectorf owns its native pointer.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806", Justification = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_VertexNormal creates an object within unmanaged code")]
  public ModelData_Vectorf VertexNormal(int theFace, int theVertexSlot) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_VertexNormal(swigCPtr, theFace, theVertexSlot);
    return new ModelData_Vectorf(cPtr, true);
  }

  /// <summary>
  /// Direct lookup of a normal by index, the counterpart of NormalIndex in the same way
  /// Coordinate(int) pairs with CoordinateIndex.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806", Justification = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_Normal creates an object within unmanaged code")]
  public ModelData_Vectorf Normal(int theIndex) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_Normal(swigCPtr, theIndex);
    return new ModelData_Vectorf(cPtr, true);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_NormalIndex")]
  public int NormalIndex(int theFace, int theVertexSlot) {
    int ret = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_NormalIndex(swigCPtr, theFace, theVertexSlot);
    return ret;
  }

  /// <summary>
  /// Face-and-slot lookup of a color. The returned ModelData_Color owns its native pointer;
  /// ColorIndex gives the matching index.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806", Justification = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_VertexColor creates an object within unmanaged code")]
  public ModelData_Color VertexColor(int theFace, int theVertexSlot) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_VertexColor(swigCPtr, theFace, theVertexSlot);
    return new ModelData_Color(cPtr, true);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_ColorIndex")]
  public int ColorIndex(int theFace, int theVertexSlot) {
    int ret = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_ColorIndex(swigCPtr, theFace, theVertexSlot);
    return ret;
  }

  /// <summary>
  /// Checked the same way as HasNormals. Neither UVCoordinate overload consults it in the managed
  /// code.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_HasUVCoordinates")]
  public bool HasUVCoordinates() {
    bool ret = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_HasUVCoordinates(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Two overloads mirror the coordinate accessors: this one takes a face and a slot, and the next
  /// one takes a single index. Each wraps the native result in an owning ModelData_Point2d.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806", Justification = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_UVCoordinate__SWIG_0 creates an object within unmanaged code")]
  public ModelData_Point2d UVCoordinate(int theFace, int theVertexSlot) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_UVCoordinate__SWIG_0(swigCPtr, theFace, theVertexSlot);
    return new ModelData_Point2d(cPtr, true);
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806", Justification = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_UVCoordinate__SWIG_1 creates an object within unmanaged code")]
  public ModelData_Point2d UVCoordinate(int theIndex) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_UVCoordinate__SWIG_1(swigCPtr, theIndex);
    return new ModelData_Point2d(cPtr, true);
  }

  /// <summary>
  /// Index counterpart of UVCoordinate(theFace, theVertexSlot), resolved entirely in native code.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_UVCoordinateIndex")]
  public int UVCoordinateIndex(int theFace, int theVertexSlot) {
    int ret = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_UVCoordinateIndex(swigCPtr, theFace, theVertexSlot);
    return ret;
  }

  /// <summary>
  /// Changes the native object in place and returns nothing. Unlike the Add* methods, no
  /// pending-exception check follows the call.
  /// </summary>
  public void Merge() {
    EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_Merge(swigCPtr);
  }

  /// <summary>
  /// Declared new static, so it hides the base class's GetTypeId and the result depends on the
  /// static type named at the call site, not on the runtime type of any instance.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_GetTypeId")]
  public new static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_GetTypeId();
    return ret;
  }

  /// <summary>
  /// Downcast from a poly-shape handle. A null theBase reaches native code as a zero handle through
  /// getCPtr.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806", Justification = "EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_Cast creates an object within unmanaged code")]
  public new static ModelData_IndexedTriangleSet Cast(ModelData_PolyShape theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_Cast(ModelData_PolyShape.getCPtr(theBase));
    // A zero native result becomes null rather than a wrapper around a null pointer. Otherwise the
    // new wrapper owns its pointer, independent of theBase's wrapper.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_IndexedTriangleSet(cPtr, true);
  }

  /// <summary>
  /// Creates and owns a fresh native object through the private marker constructor, so Dispose will
  /// delete it.
  /// </summary>
  public ModelData_IndexedTriangleSet() : this(new ModelData_BaseObject.initialized()) {
  }

  /// <summary>
  /// Passes the list's native handle straight through, then rethrows any exception that the native
  /// call left pending.
  /// </summary>
  public void AddCoordinates( ModelData_PointList theVertices) {
    EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_AddCoordinates__SWIG_0(swigCPtr, ModelData_PointList.getCPtr(theVertices));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  /// <summary>
  /// Adds theIndices alongside the vertices; how the indices are read is decided in native code.
  /// </summary>
  public void AddCoordinates( ModelData_PointList theVertices, ModelData_IntList theIndices) {
    EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_AddCoordinates__SWIG_1(swigCPtr, ModelData_PointList.getCPtr(theVertices), ModelData_IntList.getCPtr(theIndices));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  /// <summary>
  /// Like the two-list form, plus theCounts; all three handles go to one native call.
  /// </summary>
  public void AddCoordinates( ModelData_PointList theVertices, ModelData_IntList theIndices, ModelData_IntList theCounts) {
    EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_AddCoordinates__SWIG_2(swigCPtr, ModelData_PointList.getCPtr(theVertices), ModelData_IntList.getCPtr(theIndices), ModelData_IntList.getCPtr(theCounts));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  /// <summary>
  /// Both normal overloads need an index list; no form takes normals alone, unlike AddCoordinates.
  /// </summary>
  public void AddNormals( ModelData_VectorfList theNormals, ModelData_IntList theIndices) {
    EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_AddNormals__SWIG_0(swigCPtr, ModelData_VectorfList.getCPtr(theNormals), ModelData_IntList.getCPtr(theIndices));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  public void AddNormals( ModelData_VectorfList theNormals, ModelData_IntList theIndices, ModelData_IntList theCounts) {
    EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_AddNormals__SWIG_1(swigCPtr, ModelData_VectorfList.getCPtr(theNormals), ModelData_IntList.getCPtr(theIndices), ModelData_IntList.getCPtr(theCounts));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  /// <summary>
  /// Color overloads follow the same two- and three-list shape as AddNormals, with the same
  /// pending-exception rethrow.
  /// </summary>
  public void AddColors( ModelData_ColorList theColors, ModelData_IntList theIndices) {
    EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_AddColors__SWIG_0(swigCPtr, ModelData_ColorList.getCPtr(theColors), ModelData_IntList.getCPtr(theIndices));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  public void AddColors( ModelData_ColorList theColors, ModelData_IntList theIndices, ModelData_IntList theCounts) {
    EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_AddColors__SWIG_1(swigCPtr, ModelData_ColorList.getCPtr(theColors), ModelData_IntList.getCPtr(theIndices), ModelData_IntList.getCPtr(theCounts));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  /// <summary>
  /// UV overloads follow the same shape again, taking ModelData_Point2dList values.
  /// </summary>
  public void AddUVCoordinates( ModelData_Point2dList theUVCoordinates, ModelData_IntList theIndices) {
    EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_AddUVCoordinates__SWIG_0(swigCPtr, ModelData_Point2dList.getCPtr(theUVCoordinates), ModelData_IntList.getCPtr(theIndices));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  public void AddUVCoordinates( ModelData_Point2dList theUVCoordinates, ModelData_IntList theIndices, ModelData_IntList theCounts) {
    EvdaRexCorePINVOKE.ModelData_IndexedTriangleSet_AddUVCoordinates__SWIG_1(swigCPtr, ModelData_Point2dList.getCPtr(theUVCoordinates), ModelData_IntList.getCPtr(theIndices), ModelData_IntList.getCPtr(theCounts));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  /// <summary>
  /// Array convenience overloads start here. Each builds new list wrappers from its arrays and
  /// calls the list overload of the same arity, so exceptions come from that overload.
  /// </summary>
  public void AddCoordinates(ModelData_Point[] theVertices) {
    ModelData_PointList theVertices_list = new ModelData_PointList(theVertices);
    AddCoordinates(theVertices_list);
  }

  public void AddCoordinates(ModelData_Point[] theVertices, int[] theIndices) {
    ModelData_PointList theVertices_list = new ModelData_PointList(theVertices);
    ModelData_IntList theIndices_list = new ModelData_IntList(theIndices);
    AddCoordinates(theVertices_list, theIndices_list);
  }

  /// <summary>
  /// For example, three arrays passed here become one ModelData_PointList and two ModelData_IntList
  /// objects. They reach the three-list AddCoordinates, which checks for a pending native exception
  /// after its single native call.
  /// </summary>
  public void AddCoordinates(ModelData_Point[] theVertices, int[] theIndices, int[] theCounts) {
    ModelData_PointList theVertices_list = new ModelData_PointList(theVertices);
    ModelData_IntList theIndices_list = new ModelData_IntList(theIndices);
    ModelData_IntList theCounts_list = new ModelData_IntList(theCounts);
    AddCoordinates(theVertices_list, theIndices_list, theCounts_list);
  }

  /// <summary>
  /// Same pattern for normals: the normal array becomes a ModelData_VectorfList, and indices become
  /// a ModelData_IntList.
  /// </summary>
  public void AddNormals(ModelData_Vectorf[] theNormals, int[] theIndices) {
    ModelData_VectorfList theNormals_list = new ModelData_VectorfList(theNormals);
    ModelData_IntList theIndices_list = new ModelData_IntList(theIndices);
    AddNormals(theNormals_list, theIndices_list);
  }

  public void AddNormals(ModelData_Vectorf[] theNormals, int[] theIndices, int[] theCounts) {
    ModelData_VectorfList theNormals_list = new ModelData_VectorfList(theNormals);
    ModelData_IntList theIndices_list = new ModelData_IntList(theIndices);
    ModelData_IntList theCounts_list = new ModelData_IntList(theCounts);
    AddNormals(theNormals_list, theIndices_list, theCounts_list);
  }

  /// <summary>
  /// Same pattern for colors, through a ModelData_ColorList.
  /// </summary>
  public void AddColors(ModelData_Color[] theColors, int[] theIndices) {
    ModelData_ColorList theColors_list = new ModelData_ColorList(theColors);
    ModelData_IntList theIndices_list = new ModelData_IntList(theIndices);
    AddColors(theColors_list, theIndices_list);
  }

  public void AddColors(ModelData_Color[] theColors, int[] theIndices, int[] theCounts) {
    ModelData_ColorList theColors_list = new ModelData_ColorList(theColors);
    ModelData_IntList theIndices_list = new ModelData_IntList(theIndices);
    ModelData_IntList theCounts_list = new ModelData_IntList(theCounts);
    AddColors(theColors_list, theIndices_list, theCounts_list);
  }

  /// <summary>
  /// Same pattern for UV coordinates, through a ModelData_Point2dList.
  /// </summary>
  public void AddUVCoordinates(ModelData_Point2d[] theUVCoordinates, int[] theIndices) {
    ModelData_Point2dList theUVCoordinates_list = new ModelData_Point2dList(theUVCoordinates);
    ModelData_IntList theIndices_list = new ModelData_IntList(theIndices);
    AddUVCoordinates(theUVCoordinates_list, theIndices_list);
  }

  public void AddUVCoordinates(ModelData_Point2d[] theUVCoordinates, int[] theIndices, int[] theCounts) {
    ModelData_Point2dList theUVCoordinates_list = new ModelData_Point2dList(theUVCoordinates);
    ModelData_IntList theIndices_list = new ModelData_IntList(theIndices);
    ModelData_IntList theCounts_list = new ModelData_IntList(theCounts);
    AddUVCoordinates(theUVCoordinates_list, theIndices_list, theCounts_list);
  }

}

}
