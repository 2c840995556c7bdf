/*
 * Wraps a native drawing view: a placed, scaled container of drawing elements, each of which can
 * carry its own appearance. A view is positioned by a 2D axis placement and scaled by a ratio.
 * Elements are added with Add, counted with NumberOfElements, and reached either by the nested
 * ElementIterator or by passing a visitor to Accept. Calls that take object arguments check for a
 * pending native exception and rethrow it after the call.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_DrawingView : ModelData_BaseObject {
  private HandleRef swigCPtr;

  /// <summary>
  /// Same two-pointer layout as the other wrappers: the base keeps the upcast pointer and swigCPtr
  /// keeps the view-typed one.
  /// </summary>
  public ModelData_DrawingView(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingView_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_DrawingView obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_DrawingView(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Creates a view with the native default position, owned by this wrapper.
  /// </summary>
  public ModelData_DrawingView() : this(EvdaRexCorePINVOKE.new_ModelData_DrawingView__SWIG_0(), true) {
  }

  /// <summary>
  /// Creates a view at the given placement. A pending native exception is thrown only after the
  /// native object exists and this wrapper owns it.
  /// </summary>
  public ModelData_DrawingView(ModelData_Axis2Placement2d thePosition) : this(EvdaRexCorePINVOKE.new_ModelData_DrawingView__SWIG_1(ModelData_Axis2Placement2d.getCPtr(thePosition)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Axis2Placement2d Position() {
    IntPtr ret = EvdaRexCorePINVOKE.ModelData_DrawingView_Position(swigCPtr);
    // Position returns an owning wrapper, unlike Scale below.
    return new ModelData_Axis2Placement2d(ret, true);
  }

  public void SetPosition(ModelData_Axis2Placement2d thePosition) {
    EvdaRexCorePINVOKE.ModelData_DrawingView_SetPosition(swigCPtr, ModelData_Axis2Placement2d.getCPtr(thePosition));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Ratio Scale() {
    // The ratio is wrapped with ownership false, so disposing it leaves the native ratio in place.
    ModelData_Ratio ret = new ModelData_Ratio(EvdaRexCorePINVOKE.ModelData_DrawingView_Scale(swigCPtr), false);
    return ret;
  }

  public void SetScale(ModelData_Ratio theScale) {
    EvdaRexCorePINVOKE.ModelData_DrawingView_SetScale(swigCPtr, ModelData_Ratio.getCPtr(theScale));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public uint NumberOfElements() {
    uint ret = EvdaRexCorePINVOKE.ModelData_DrawingView_NumberOfElements(swigCPtr);
    return ret;
  }

  public void Add(ModelData_DrawingElement theElement) {
    EvdaRexCorePINVOKE.ModelData_DrawingView_Add(swigCPtr, ModelData_DrawingElement.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Associates the appearance with one element inside this view. The pointers of both arguments
  /// are passed, and errors come back as pending exceptions.
  /// </summary>
  public void SetElementAppearance(ModelData_DrawingElement theElement, ModelData_Appearance theAppearance) {
    EvdaRexCorePINVOKE.ModelData_DrawingView_SetElementAppearance(swigCPtr, ModelData_DrawingElement.getCPtr(theElement), ModelData_Appearance.getCPtr(theAppearance));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public ModelData_Appearance ElementAppearance(ModelData_DrawingElement theElement) {
    // The pending-exception check runs before the pointer is wrapped, so a failed lookup throws
    // instead of returning.
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_DrawingView_ElementAppearance(swigCPtr, ModelData_DrawingElement.getCPtr(theElement));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    // A zero native pointer yields null, so callers must test the result before using it.
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Appearance(cPtr, true);
  }

  /// <summary>
  /// Passes the visitor's native pointer. The visiting order is decided by native code.
  /// </summary>
  public void Accept(ModelData_DrawingElementVisitor theVisitor) {
    EvdaRexCorePINVOKE.ModelData_DrawingView_Accept(swigCPtr, ModelData_DrawingElementVisitor.getCPtr(theVisitor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_DrawingView_GetTypeId();
    return ret;
  }

  /// <summary>
  /// Forward-only cursor over a view's elements that owns its native iterator.
  /// </summary>
  public class ElementIterator : global::System.IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public ElementIterator(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_DrawingView.ElementIterator obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~ElementIterator() {
      Dispose(false);
    }

    public void Dispose() {
      Dispose(true);
      global::System.GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing) {
      lock(this) {
        if(swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_DrawingView_ElementIterator(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    /// <summary>
    /// Builds an owned native iterator for the view and rethrows any exception raised while
    /// creating it.
    /// </summary>
    public ElementIterator(ModelData_DrawingView theView) : this(EvdaRexCorePINVOKE.new_ModelData_DrawingView_ElementIterator(ModelData_DrawingView.getCPtr(theView)), true) {
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    public bool HasNext() {
      bool ret = EvdaRexCorePINVOKE.ModelData_DrawingView_ElementIterator_HasNext(swigCPtr);
      return ret;
    }

    public ModelData_DrawingElement Next() {
      // Elements come back as the base ModelData_DrawingElement type with ownership false, so
      // disposing them never deletes the view's element.
      ModelData_DrawingElement ret = new ModelData_DrawingElement(EvdaRexCorePINVOKE.ModelData_DrawingView_ElementIterator_Next(swigCPtr), false);
      return ret;
    }
  }
}
}
