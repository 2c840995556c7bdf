/*
 * Wraps a native drawing sheet behind a managed handle, exposing its size, paper format,
 * orientation and views through P/Invoke calls in EvdaRexCorePINVOKE. The sheet's size is set in
 * one of two ways: a standard paper size plus an orientation, or an explicit width and height.
 * Width and Height read the resulting values back. Views are attached with AddView, and the nested
 * ViewIterator walks them. The iterator holds its own native iterator pointer, which is released
 * by its Dispose or its finalizer.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_DrawingSheet : ModelData_BaseObject {
  /// <summary>
  /// Native pointer typed as the sheet itself. The base class keeps the pointer that
  /// ModelData_DrawingSheet_SWIGUpcast derives from the same cPtr.
  /// </summary>
  private HandleRef swigCPtr;

  /// <summary>
  /// With cMemoryOwn true, Dispose deletes the native sheet. With false, the wrapper only borrows
  /// the pointer and never frees it.
  /// </summary>
  public ModelData_DrawingSheet(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_DrawingSheet_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_DrawingSheet obj) {
    // A null sheet becomes a zero handle, so callers can pass null through to the native functions
    // without a managed null dereference here.
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  protected override void Dispose(bool disposing) {
    // The lock serializes concurrent Dispose calls. Clearing swigCMemOwn before the delete and
    // zeroing the handle afterwards make a second call skip the native delete.
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_DrawingSheet(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Values are the integer codes exchanged with native code. UserDefinedPaperSize sits at 1000,
  /// apart from the consecutive standard codes 0 to 10.
  /// </summary>
  public enum PaperSizeType {
    UnknownPaperSize = 0,
    A0 = 1,
    A1 = 2,
    A2 = 3,
    A3 = 4,
    A4 = 5,
    A = 6,
    B = 7,
    C = 8,
    D = 9,
    E = 10,
    UserDefinedPaperSize = 1000
  }

  public enum OrientationType {
    Landscape = 0,
    Portrait = 1
  }

  /// <summary>
  /// Creates a fresh native sheet and takes ownership of it, so disposing this wrapper deletes it.
  /// </summary>
  public ModelData_DrawingSheet() : this(EvdaRexCorePINVOKE.new_ModelData_DrawingSheet(), true) {
  }

  public double Width() {
    double ret = EvdaRexCorePINVOKE.ModelData_DrawingSheet_Width(swigCPtr);
    return ret;
  }

  public double Height() {
    double ret = EvdaRexCorePINVOKE.ModelData_DrawingSheet_Height(swigCPtr);
    return ret;
  }

  public ModelData_DrawingSheet.PaperSizeType PaperSize() {
    // The native integer is cast without validation, so a code outside this enum comes back as an
    // unnamed PaperSizeType value.
    ModelData_DrawingSheet.PaperSizeType ret = (ModelData_DrawingSheet.PaperSizeType)EvdaRexCorePINVOKE.ModelData_DrawingSheet_PaperSize(swigCPtr);
    return ret;
  }

  public ModelData_DrawingSheet.OrientationType Orientation() {
    ModelData_DrawingSheet.OrientationType ret = (ModelData_DrawingSheet.OrientationType)EvdaRexCorePINVOKE.ModelData_DrawingSheet_Orientation(swigCPtr);
    return ret;
  }

  public void SetStandardSheetSize(ModelData_DrawingSheet.PaperSizeType thePaperSize, ModelData_DrawingSheet.OrientationType theOrientation) {
    // Both enums cross as plain ints. For example, A4 in Portrait is sent as 5 and 1.
    EvdaRexCorePINVOKE.ModelData_DrawingSheet_SetStandardSheetSize(swigCPtr, (int)thePaperSize, (int)theOrientation);
  }

  public void SetCustomSheetSize(double theWidth, double theHeight) {
    EvdaRexCorePINVOKE.ModelData_DrawingSheet_SetCustomSheetSize(swigCPtr, theWidth, theHeight);
  }

  public uint NumberOfViews() {
    uint ret = EvdaRexCorePINVOKE.ModelData_DrawingSheet_NumberOfViews(swigCPtr);
    return ret;
  }

  public void AddView(ModelData_DrawingView theView) {
    EvdaRexCorePINVOKE.ModelData_DrawingSheet_AddView(swigCPtr, ModelData_DrawingView.getCPtr(theView));
    // Native errors are not thrown across the boundary. They are recorded as pending and rethrown
    // here once the call returns.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_DrawingSheet_GetTypeId();
    return ret;
  }

  /// <summary>
  /// Forward-only cursor over the sheet's views. Call HasNext before each Next.
  /// </summary>
  public class ViewIterator : global::System.IDisposable {
    private HandleRef swigCPtr;
    protected bool swigCMemOwn;

    public ViewIterator(IntPtr cPtr, bool cMemoryOwn) {
      swigCMemOwn = cMemoryOwn;
      swigCPtr = new HandleRef(this, cPtr);
    }

    public static HandleRef getCPtr(ModelData_DrawingSheet.ViewIterator obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    ~ViewIterator() {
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
            EvdaRexCorePINVOKE.delete_ModelData_DrawingSheet_ViewIterator(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
      }
    }

    /// <summary>
    /// Creates an owned native iterator for the given sheet and rethrows any exception the native
    /// constructor left pending.
    /// </summary>
    public ViewIterator(ModelData_DrawingSheet theSheet) : this(EvdaRexCorePINVOKE.new_ModelData_DrawingSheet_ViewIterator(ModelData_DrawingSheet.getCPtr(theSheet)), true) {
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    public bool HasNext() {
      bool ret = EvdaRexCorePINVOKE.ModelData_DrawingSheet_ViewIterator_HasNext(swigCPtr);
      return ret;
    }

    public ModelData_DrawingView Next() {
      // The view is wrapped with ownership false, so disposing it never deletes the native view,
      // which stays with the sheet.
      ModelData_DrawingView ret = new ModelData_DrawingView(EvdaRexCorePINVOKE.ModelData_DrawingSheet_ViewIterator_Next(swigCPtr), false);
      return ret;
    }
  }
}
}
