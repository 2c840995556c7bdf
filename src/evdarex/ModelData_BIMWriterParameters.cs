/*
 * Holds native settings for writing BIM data: a file format and a nested set of geometry writer
 * parameters. The wrapper owns its native object when built with cMemoryOwn true. It releases that
 * object through Dispose, or through the finalizer if Dispose was never called.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_BIMWriterParameters : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;

  public ModelData_BIMWriterParameters(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_BIMWriterParameters obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_BIMWriterParameters() {
    Dispose(false);
  }

  public void Dispose() {
    Dispose(true);
    // After an explicit Dispose the finalizer has nothing left to do, so it is suppressed.
    GC.SuppressFinalize(this);
  }

  protected virtual void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BIMWriterParameters(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public enum FileFormatType {
    /// <summary>
    /// Numbering starts at 1, so CDXWEB is 2 and the default value 0 has no name.
    /// </summary>
    CDX = 1,
    CDXWEB
  }

  public ModelData_BIMWriterParameters() : this(EvdaRexCorePINVOKE.new_ModelData_BIMWriterParameters(), true) {
  }

  public FileFormatType FileFormat() {
    FileFormatType ret = (FileFormatType)EvdaRexCorePINVOKE.ModelData_BIMWriterParameters_FileFormat(swigCPtr);
    return ret;
  }

  public ModelData_WriterParameters GeometryWriterParameters() {
    // The wrapper is created non-owning, so disposing it only drops its handle and never deletes
    // the native parameters.
    ModelData_WriterParameters ret = new ModelData_WriterParameters(EvdaRexCorePINVOKE.ModelData_BIMWriterParameters_GeometryWriterParameters(swigCPtr), false);
    return ret;
  }

  public void SetFileFormat(FileFormatType theFileFormat) {
    EvdaRexCorePINVOKE.ModelData_BIMWriterParameters_SetFileFormat(swigCPtr, (int)theFileFormat);
  }

  public void SetGeometryWriterParameters(ModelData_WriterParameters theGeometryWriterParameters) {
    EvdaRexCorePINVOKE.ModelData_BIMWriterParameters_SetGeometryWriterParameters(swigCPtr, ModelData_WriterParameters.getCPtr(theGeometryWriterParameters));
    // A native failure raised during the set surfaces here as a managed exception.
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

}
}
