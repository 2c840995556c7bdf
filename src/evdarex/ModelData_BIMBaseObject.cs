/*
 * Wraps a native BIM base object behind a managed handle, and every instance method forwards to
 * EvdaRexCorePINVOKE with swigCPtr as the target. The (IntPtr, bool) constructor keeps the raw
 * pointer here and hands the upcast pointer to Base_PublicObject. The parameterless constructor
 * creates a new native object and takes ownership of it. Setters and Accept rethrow any native
 * error left pending by the call. SetUuid and Uuid convert between System.Guid and Base_Uuid by
 * reordering the first eight bytes.
 */
using System;
using System.Runtime.InteropServices;

namespace evdarex {
public class ModelData_BIMBaseObject : Base_PublicObject {
  private HandleRef swigCPtr;

  public ModelData_BIMBaseObject(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_BIMBaseObject_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null argument maps to a zero handle, so passing null to a native call hands it a null
  /// pointer rather than throwing here.
  /// </summary>
  public static HandleRef getCPtr(ModelData_BIMBaseObject obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Under a lock on the instance, this deletes the native object only when this wrapper owns it.
  /// It clears swigCMemOwn before the delete, so base.Dispose no longer sees ownership. It also
  /// zeroes the handle, so a repeated call skips straight to base.Dispose.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if (swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_BIMBaseObject(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  public ModelData_BIMBaseObject() : this(EvdaRexCorePINVOKE.new_ModelData_BIMBaseObject(), true) {
  }

  /// <summary>
  /// Each call builds a new wrapper created with cMemoryOwn true. Name does the same, so every
  /// returned object needs its own disposal.
  /// </summary>
  public ModelData_BIMPropertyLibrary Properties() {
    ModelData_BIMPropertyLibrary ret = new ModelData_BIMPropertyLibrary(EvdaRexCorePINVOKE.ModelData_BIMBaseObject_Properties(swigCPtr), true);
    return ret;
  }

  public void Accept(ModelData_BIMVisitor theVisitor) {
    EvdaRexCorePINVOKE.ModelData_BIMBaseObject_Accept(swigCPtr, ModelData_BIMVisitor.getCPtr(theVisitor));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  public Base_UTF16String Name() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_BIMBaseObject_Name(swigCPtr);
    Base_UTF16String ret = new Base_UTF16String(cPtr, true);
    return ret;
  }

  public void SetName(Base_UTF16String theName) {
    EvdaRexCorePINVOKE.ModelData_BIMBaseObject_SetName(swigCPtr, Base_UTF16String.getCPtr(theName));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// Guid.ToByteArray stores the first three fields little-endian. For
  /// 00112233-4455-6677-8899-aabbccddeeff it yields 33 22 11 00 55 44 77 66 88 99 AA BB CC DD EE
  /// FF. The swaps below turn that into 00 11 22 33 44 55 66 77 88 99 AA BB CC DD EE FF, the order
  /// the text shows.
  /// </summary>
  public void SetUuid(System.Guid theUuid) {
    byte[] g = theUuid.ToByteArray();
    byte[] toBytes = new byte[16];

    // Swap bytes 00, 01, 02, 03, 04, 05, 06 and 07
    toBytes[0] = g[3];
    toBytes[1] = g[2];
    toBytes[2] = g[1];
    toBytes[3] = g[0];
    toBytes[4] = g[5];
    toBytes[5] = g[4];
    toBytes[6] = g[7];
    toBytes[7] = g[6];

    // Copy bytes 08, 09, 10, 11, 12, 13, 14, 15
    for (uint i = 8; i < 16; i++) {
      toBytes[i] = g[i];
    }

    Base_Uuid uuid = new Base_Uuid(toBytes);
    EvdaRexCorePINVOKE.ModelData_BIMBaseObject_SetUuid(swigCPtr, Base_Uuid.getCPtr(uuid));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
  }

  /// <summary>
  /// This returns Guid.Empty when the native uuid reports null. Otherwise it applies the same
  /// permutation as SetUuid, which is its own inverse, so the bytes are back in the order new
  /// Guid(byte[]) reads.
  /// </summary>
  public System.Guid Uuid() {
    Base_Uuid uuid = new Base_Uuid(EvdaRexCorePINVOKE.ModelData_BIMBaseObject_Uuid(swigCPtr), true);

    System.Guid result = System.Guid.Empty;
    if (!uuid.IsNull()) {
      byte[] fromBytes = new byte[16];

      // Swap bytes 00, 01, 02, 03, 04, 05, 06 and 07
      fromBytes[0] = uuid.Value(3);
      fromBytes[1] = uuid.Value(2);
      fromBytes[2] = uuid.Value(1);
      fromBytes[3] = uuid.Value(0);
      fromBytes[4] = uuid.Value(5);
      fromBytes[5] = uuid.Value(4);
      fromBytes[6] = uuid.Value(7);
      fromBytes[7] = uuid.Value(6);

      // Copy bytes 08, 09, 10, 11, 12, 13, 14, 15
      for (uint i = 8; i < 16; i++) {
        fromBytes[i] = uuid.Value(i);
      }

      result = new System.Guid(fromBytes);
    }
    return result;
  }

}

}
