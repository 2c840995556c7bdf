/*
 * Wraps a native drawing that holds sheets and layers, and forwards every count and add call
 * through EvdaRexCorePINVOKE with the stored handle. The nested SheetIterator and LayerIterator
 * are each built from a drawing's handle and walk its contents, returning sheet and layer wrappers
 * that do not own what they point at. Calls that can raise a native error check the
 * pending-exception slot directly afterwards and rethrow it, so that check must stay right after
 * its call. Disposal deletes the native object only when this wrapper owns it, and then zeroes the
 * handle.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {

  public class ModelData_Drawing : ModelData_BaseObject {
    /// <summary>
    /// Handle to the native drawing as this class sees it, kept apart from the upcast pointer that
    /// the base class receives.
    /// </summary>
    private HandleRef swigCPtr;

    /// <summary>
    /// cMemoryOwn decides whether disposal deletes the native object; the base constructor gets the
    /// pointer converted by ModelData_Drawing_SWIGUpcast, while this field keeps the pointer as
    /// given.
    /// </summary>
    public ModelData_Drawing(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Drawing_SWIGUpcast(cPtr), cMemoryOwn) {
      swigCPtr = new HandleRef(this, cPtr);
    }

    /// <summary>
    /// Returns a zero handle for null, so a null argument reaches the native side as a null pointer
    /// instead of failing here.
    /// </summary>
    public static HandleRef getCPtr(ModelData_Drawing obj) {
      return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
    }

    /// <summary>
    /// The lock stops two disposals from both deleting. The ownership flag is cleared before the
    /// delete call, and the zeroed handle makes any later disposal skip straight to the base class.
    /// </summary>
    protected override void Dispose(bool disposing) {
      lock(this) {
        if (swigCPtr.Handle != IntPtr.Zero) {
          if (swigCMemOwn) {
            swigCMemOwn = false;
            EvdaRexCorePINVOKE.delete_ModelData_Drawing(swigCPtr);
          }
          swigCPtr = new HandleRef(null, IntPtr.Zero);
        }
        base.Dispose(disposing);
      }
    }

    public ModelData_Drawing() : this(EvdaRexCorePINVOKE.new_ModelData_Drawing__SWIG_0(), true) {}

    /// <summary>
    /// The sheet is passed by handle, and a native error raised while building is rethrown once
    /// construction returns.
    /// </summary>
    public ModelData_Drawing(ModelData_DrawingSheet theSheet) : this(EvdaRexCorePINVOKE.new_ModelData_Drawing__SWIG_1(ModelData_DrawingSheet.getCPtr(theSheet)), true) {
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    public uint NumberOfSheets() {
      uint ret = EvdaRexCorePINVOKE.ModelData_Drawing_NumberOfSheets(swigCPtr);
      return ret;
    }

    /// <summary>
    /// A null sheet is sent as a zero handle; any native error it causes is thrown below.
    /// </summary>
    public void AddSheet(ModelData_DrawingSheet theSheet) {
      EvdaRexCorePINVOKE.ModelData_Drawing_AddSheet(swigCPtr, ModelData_DrawingSheet.getCPtr(theSheet));
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    public uint NumberOfLayers() {
      uint ret = EvdaRexCorePINVOKE.ModelData_Drawing_NumberOfLayers(swigCPtr);
      return ret;
    }

    public void AddLayer(ModelData_DrawingLayer theLayer) {
      EvdaRexCorePINVOKE.ModelData_Drawing_AddLayer(swigCPtr, ModelData_DrawingLayer.getCPtr(theLayer));
      if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }

    public static int GetTypeId() {
      int ret = EvdaRexCorePINVOKE.ModelData_Drawing_GetTypeId();
      return ret;
    }

    /// <summary>
    /// Not derived from ModelData_BaseObject, so it keeps its own ownership flag and finalizer.
    /// </summary>
    public class SheetIterator : IDisposable {
      private HandleRef swigCPtr;
      protected bool swigCMemOwn;

      public SheetIterator(IntPtr cPtr, bool cMemoryOwn) {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = new HandleRef(this, cPtr);
      }

      public static HandleRef getCPtr(ModelData_Drawing.SheetIterator obj) {
        return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
      }

      ~SheetIterator() {
        Dispose(false);
      }

      public void Dispose() {
        Dispose(true);
        // Once disposed explicitly, the finalizer has nothing left to release, so it is
        // suppressed.
        GC.SuppressFinalize(this);
      }

      protected virtual void Dispose(bool disposing) {
        lock(this) {
          if (swigCPtr.Handle != IntPtr.Zero) {
            if (swigCMemOwn) {
              swigCMemOwn = false;
              EvdaRexCorePINVOKE.delete_ModelData_Drawing_SheetIterator(swigCPtr);
            }
            swigCPtr = new HandleRef(null, IntPtr.Zero);
          }
        }
      }

      /// <summary>
      /// Owns the new native iterator; a null drawing is sent as a zero handle, and any resulting
      /// native error is rethrown below.
      /// </summary>
      public SheetIterator(ModelData_Drawing theDrawing) : this(EvdaRexCorePINVOKE.new_ModelData_Drawing_SheetIterator(ModelData_Drawing.getCPtr(theDrawing)), true) {
        if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
      }

      /// <summary>
      /// Next does no check of its own, so a loop calls this before each Next.
      /// </summary>
      public bool HasNext() {
        bool ret = EvdaRexCorePINVOKE.ModelData_Drawing_SheetIterator_HasNext(swigCPtr);
        return ret;
      }

      /// <summary>
      /// Wrapped with ownership false, so disposing the returned sheet leaves the native sheet in
      /// place.
      /// </summary>
      public ModelData_DrawingSheet Next() {
        ModelData_DrawingSheet ret = new ModelData_DrawingSheet(EvdaRexCorePINVOKE.ModelData_Drawing_SheetIterator_Next(swigCPtr), false);
        return ret;
      }
    }

    /// <summary>
    /// Mirrors SheetIterator over the drawing's layers, with the same ownership and disposal rules.
    /// </summary>
    public class LayerIterator : IDisposable {
      private HandleRef swigCPtr;
      protected bool swigCMemOwn;

      public LayerIterator(IntPtr cPtr, bool cMemoryOwn) {
        swigCMemOwn = cMemoryOwn;
        swigCPtr = new HandleRef(this, cPtr);
      }

      public static HandleRef getCPtr(ModelData_Drawing.LayerIterator obj) {
        return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
      }

      ~LayerIterator() {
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
              EvdaRexCorePINVOKE.delete_ModelData_Drawing_LayerIterator(swigCPtr);
            }
            swigCPtr = new HandleRef(null, IntPtr.Zero);
          }
        }
      }

      public LayerIterator(ModelData_Drawing theDrawing) : this(EvdaRexCorePINVOKE.new_ModelData_Drawing_LayerIterator(ModelData_Drawing.getCPtr(theDrawing)), true) {
        if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
      }

      public bool HasNext() {
        bool ret = EvdaRexCorePINVOKE.ModelData_Drawing_LayerIterator_HasNext(swigCPtr);
        return ret;
      }

      public ModelData_DrawingLayer Next() {
        ModelData_DrawingLayer ret = new ModelData_DrawingLayer(EvdaRexCorePINVOKE.ModelData_Drawing_LayerIterator_Next(swigCPtr), false);
        return ret;
      }
    }
  }

}
