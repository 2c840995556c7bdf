/*
 * Defines three classes. The base drawing element accepts a visitor. ModelData_DrawingDimension
 * adds arrow types, arrowhead placement, text alignment, a measurement value and a text object.
 * ModelData_DrawingAngularDimension is built from an angle point, two reference points and a
 * dimension arc point. Each class keeps its own native handle, hands an upcast pointer to its
 * base, and in Dispose deletes only when owned, zeroes its handle and then calls the base Dispose.
 * Enum settings go to the native side as ints and are cast back when read.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {

  /// <summary>
  /// Root of the drawing element classes here; subclasses reach it through a chain of upcast
  /// pointers.
  /// </summary>
  public class ModelData_DrawingElement : ModelData_BaseObject {
    private HandleRef swigCPtr;

    /// <summary>
    /// The base receives the pointer converted by ModelData_DrawingElement_SWIGUpcast; this field
    /// keeps the pointer as given.
    /// </summary>
    public ModelData_DrawingElement(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingElement_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_DrawingElement obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    /// <summary>
    /// The lock stops concurrent disposals from both deleting. The handle is zeroed even when not
    /// owned, so later disposals skip the delete.
    /// </summary>
    protected override void Dispose(bool disposing) {
      lock(this) {
        if (swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_DrawingElement(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// The visitor is passed by handle, so a null visitor arrives as a zero pointer; any native
    /// error is rethrown after the call.
    /// </summary>
    public void Accept(ModelData_DrawingElementVisitor theVisitor) {
      EvdaRexCorePINVOKE.ModelData_DrawingElement_Accept(swigCPtr, ModelData_DrawingElementVisitor.getCPtr(theVisitor));
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  /// <summary>
  /// Its only constructor wraps an existing pointer, so a native dimension reaches C# through this
  /// or through a subclass constructor.
  /// </summary>
  public class ModelData_DrawingDimension : ModelData_DrawingElement {
    private HandleRef swigCPtr;

    public ModelData_DrawingDimension(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingDimension_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_DrawingDimension obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    protected override void Dispose(bool disposing) {
      lock(this) {
        if (swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_DrawingDimension(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// The native int is cast without a range check, so a value outside 0 to 19 comes back as an
    /// unnamed ArrowType.
    /// </summary>
    public ArrowType FirstArrowType() {
      ArrowType ret = (ArrowType)EvdaRexCorePINVOKE.ModelData_DrawingDimension_FirstArrowType(swigCPtr);
      return ret;
    }

    /// <summary>
    /// The enum is sent as its int value; for example, ClosedFilled goes as 1.
    /// </summary>
    public void SetFirstArrowType(ArrowType theFirstArrowType) {
      EvdaRexCorePINVOKE.ModelData_DrawingDimension_SetFirstArrowType(swigCPtr, (int)theFirstArrowType);
    }

    public ArrowType SecondArrowType() {
      ArrowType ret = (ArrowType)EvdaRexCorePINVOKE.ModelData_DrawingDimension_SecondArrowType(swigCPtr);
      return ret;
    }

    public void SetSecondArrowType(ArrowType theSecondArrowType) {
      EvdaRexCorePINVOKE.ModelData_DrawingDimension_SetSecondArrowType(swigCPtr, (int)theSecondArrowType);
    }

    /// <summary>
    /// Uses the same unchecked int cast as the arrow types; only 0 and 1 have names here.
    /// </summary>
    public ArrowheadPlacementType ArrowheadPlacement() {
      ArrowheadPlacementType ret = (ArrowheadPlacementType)EvdaRexCorePINVOKE.ModelData_DrawingDimension_ArrowheadPlacement(swigCPtr);
      return ret;
    }

    public void SetArrowheadPlacement(ArrowheadPlacementType theArrowheadPlacement) {
      EvdaRexCorePINVOKE.ModelData_DrawingDimension_SetArrowheadPlacement(swigCPtr, (int)theArrowheadPlacement);
    }

    public bool AlignTextHorizontally() {
      bool ret = EvdaRexCorePINVOKE.ModelData_DrawingDimension_AlignTextHorizontally(swigCPtr);
      return ret;
    }

    public void SetAlignTextHorizontally(bool theAlignTextHorizontally) {
      EvdaRexCorePINVOKE.ModelData_DrawingDimension_SetAlignTextHorizontally(swigCPtr, theAlignTextHorizontally);
    }

    public double MeasurementValue() {
      double ret = EvdaRexCorePINVOKE.ModelData_DrawingDimension_MeasurementValue(swigCPtr);
      return ret;
    }

    /// <summary>
    /// Any double is passed through as is, and no pending-exception check follows.
    /// </summary>
    public void SetMeasurementValue(double theMeasurementValue) {
      EvdaRexCorePINVOKE.ModelData_DrawingDimension_SetMeasurementValue(swigCPtr, theMeasurementValue);
    }

    /// <summary>
    /// Wrapped with ownership true, so disposing the returned text deletes that native text object;
    /// each call makes a new wrapper.
    /// </summary>
    public ModelData_DrawingText Text() {
      ModelData_DrawingText ret = new ModelData_DrawingText(EvdaRexCorePINVOKE.ModelData_DrawingDimension_Text(swigCPtr), true);
      return ret;
    }

    /// <summary>
    /// A null text is sent as a zero handle, and native errors are rethrown below.
    /// </summary>
    public void SetText(ModelData_DrawingText theText) {
      EvdaRexCorePINVOKE.ModelData_DrawingDimension_SetText(swigCPtr, ModelData_DrawingText.getCPtr(theText));
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    /// <summary>
    /// These numbers are the values exchanged with the native side, so renumbering or reordering
    /// members changes what is read and written.
    /// </summary>
    public enum ArrowType {
      Undefined = 0,
      ClosedFilled = 1,
      ClosedBlank = 2,
      Closed = 3,
      Dot = 4,
      ArchitecturalTick = 5,
      Oblique = 6,
      Open = 7,
      OriginIndicator = 8,
      OriginIndicator2 = 9,
      RightAngle = 10,
      Open30 = 11,
      DotSmall = 12,
      DotBlank = 13,
      DotSmallBlank = 14,
      Box = 15,
      BoxFilled = 16,
      DatumTriangle = 17,
      DatumTriangleFilled = 18,
      Integral = 19
    }

    /// <summary>
    /// Internal travels as 0 and External as 1.
    /// </summary>
    public enum ArrowheadPlacementType {
      Internal = 0,
      External = 1
    }
  }

  public class ModelData_DrawingAngularDimension : ModelData_DrawingDimension {
    private HandleRef swigCPtr;

    public ModelData_DrawingAngularDimension(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingAngularDimension_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_DrawingAngularDimension obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    protected override void Dispose(bool disposing) {
      lock(this) {
        if (swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_DrawingAngularDimension(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        base.Dispose(disposing);
      }
    }

    /// <summary>
    /// Creates an empty native angular dimension owned by this wrapper.
    /// </summary>
    public ModelData_DrawingAngularDimension() : this(EvdaRexCorePINVOKE.new_ModelData_DrawingAngularDimension__SWIG_0(), true) {}

    /// <summary>
    /// Null points become zero handles, and a native error is rethrown once construction returns.
    /// </summary>
    public ModelData_DrawingAngularDimension(ModelData_Point2d theAnglePoint, ModelData_Point2d theFirstReferencePoint, ModelData_Point2d theSecondReferencePoint, ModelData_Point2d theDimensionArcPoint, double theMeasurementValue) : this(EvdaRexCorePINVOKE.new_ModelData_DrawingAngularDimension__SWIG_1(ModelData_Point2d.getCPtr(theAnglePoint), ModelData_Point2d.getCPtr(theFirstReferencePoint), ModelData_Point2d.getCPtr(theSecondReferencePoint), ModelData_Point2d.getCPtr(theDimensionArcPoint), theMeasurementValue), true) {
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    /// <summary>
    /// Each call returns a new point wrapper that owns its native point, and the caller should
    /// dispose it.
    /// </summary>
    public ModelData_Point2d AnglePoint() {
      IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingAngularDimension_AnglePoint(swigCPtr);
      return new ModelData_Point2d(cPtr, true);
    }

    /// <summary>
    /// Point setters check the pending exception, unlike the enum and bool setters of the base
    /// dimension.
    /// </summary>
    public void SetAnglePoint(ModelData_Point2d theAnglePoint) {
      EvdaRexCorePINVOKE.ModelData_DrawingAngularDimension_SetAnglePoint(swigCPtr, ModelData_Point2d.getCPtr(theAnglePoint));
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    public ModelData_Point2d FirstReferencePoint() {
      IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingAngularDimension_FirstReferencePoint(swigCPtr);
      return new ModelData_Point2d(cPtr, true);
    }

    public void SetFirstReferencePoint(ModelData_Point2d theFirstReferencePoint) {
      EvdaRexCorePINVOKE.ModelData_DrawingAngularDimension_SetFirstReferencePoint(swigCPtr, ModelData_Point2d.getCPtr(theFirstReferencePoint));
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    public ModelData_Point2d SecondReferencePoint() {
      IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingAngularDimension_SecondReferencePoint(swigCPtr);
      return new ModelData_Point2d(cPtr, true);
    }

    public void SetSecondReferencePoint(ModelData_Point2d theSecondReferencePoint) {
      EvdaRexCorePINVOKE.ModelData_DrawingAngularDimension_SetSecondReferencePoint(swigCPtr, ModelData_Point2d.getCPtr(theSecondReferencePoint));
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    public ModelData_Point2d DimensionArcPoint() {
      IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingAngularDimension_DimensionArcPoint(swigCPtr);
      return new ModelData_Point2d(cPtr, true);
    }

    public void SetDimensionArcPoint(ModelData_Point2d theDimensionArcPoint) {
      EvdaRexCorePINVOKE.ModelData_DrawingAngularDimension_SetDimensionArcPoint(swigCPtr, ModelData_Point2d.getCPtr(theDimensionArcPoint));
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    public static int GetTypeId() {
      int ret = EvdaRexCorePINVOKE.ModelData_DrawingAngularDimension_GetTypeId();
      return ret;
    }
  }

}
