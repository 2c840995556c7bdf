/*
 * Wraps a native scene-graph instance: an element that refers to another
 * ModelData_SceneGraphElement, with an optional transformation and a reference configuration name.
 * Most members forward the held native pointer to EvdaRexCorePINVOKE, wrap any returned pointer in
 * an owning managed object, and rethrow pending native exceptions after calls that check for them.
 * Reference and Accept run in managed code. Reference takes the first element from a
 * ModelData_Model.ElementIterator built over this instance, and Accept uses it to carry a visitor
 * down into the referenced element.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public class ModelData_Instance : ModelData_SceneGraphElement {
  private HandleRef swigCPtr;

  /// <summary>
  /// The base receives the pointer converted by ModelData_Instance_SWIGUpcast, and this class keeps
  /// the unconverted one; cMemoryOwn decides whether Dispose deletes it.
  /// </summary>
  public ModelData_Instance(IntPtr cPtr, bool cMemoryOwn) : base(EvdaRexCorePINVOKE.ModelData_Instance_SWIGUpcast(cPtr), cMemoryOwn) {
    swigCPtr = new HandleRef(this, cPtr);
  }

  /// <summary>
  /// A null instance becomes a zero handle, so constructors and SetReference can pass null through
  /// to native code.
  /// </summary>
  public static HandleRef getCPtr(ModelData_Instance obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  /// <summary>
  /// Same pattern as the other wrappers: under a lock, the ownership flag is cleared before the
  /// native delete, the handle is zeroed, and the base is always disposed.
  /// </summary>
  protected override void Dispose(bool disposing) {
    lock(this) {
      if(swigCPtr.Handle != IntPtr.Zero) {
        if (swigCMemOwn) {
          swigCMemOwn = false;
          EvdaRexCorePINVOKE.delete_ModelData_Instance(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
      base.Dispose(disposing);
    }
  }

  /// <summary>
  /// Builds an iterator over this instance and returns the first element it yields. The loop body
  /// returns at once, so it acts as a single if.
  /// </summary>
  public ModelData_SceneGraphElement Reference() {
    ModelData_Model.ElementIterator it = new ModelData_Model.ElementIterator((ModelData_SceneGraphElement)this);
    while(it.HasNext()) {
      return it.Next();
    }
    // Reached only when the iterator yields nothing, meaning no reference is set as far as the
    // iterator reports.
    return null;
  }

  /// <summary>
  /// VisitLeave runs even when VisitEnter declines entry, so visitors see a balanced enter/leave
  /// pair for every instance.
  /// </summary>
  public override void Accept(ModelData_Model.ElementVisitor theVisitor) {
    if(theVisitor.VisitEnter(this)) {
      // The reference is looked up afresh for the null test and again for the descent, building a
      // new iterator each time.
      if(Reference() != null) {
        Reference().Accept(theVisitor);
      }
    }
    theVisitor.VisitLeave(this);
  }

  /// <summary>
  /// Backs the public parameterless constructor; the marker object selects the native constructor
  /// and ownership is taken (true).
  /// </summary>
  private ModelData_Instance( ModelData_BaseObject.initialized arg0) : this(EvdaRexCorePINVOKE.new_ModelData_Instance__SWIG_0( ModelData_BaseObject.initialized.getCPtr(arg0)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  /// <summary>
  /// Named instance with no reference; one can be attached later with SetReference.
  /// </summary>
  public ModelData_Instance( Base_UTF16String theName) : this(EvdaRexCorePINVOKE.new_ModelData_Instance__SWIG_1(Base_UTF16String.getCPtr(theName)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  public ModelData_Instance( ModelData_SceneGraphElement theElement,  Base_UTF16String theName) : this(EvdaRexCorePINVOKE.new_ModelData_Instance__SWIG_2(ModelData_SceneGraphElement.getCPtr(theElement), Base_UTF16String.getCPtr(theName)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  /// <summary>
  /// Unlike the neighbouring constructors, no pending-exception check follows this native call.
  /// </summary>
  public ModelData_Instance( ModelData_SceneGraphElement theElement) : this(EvdaRexCorePINVOKE.new_ModelData_Instance__SWIG_3(ModelData_SceneGraphElement.getCPtr(theElement)), true) {
  }

  /// <summary>
  /// Fullest form: reference, transformation and name are all set in one native call.
  /// </summary>
  public ModelData_Instance( ModelData_SceneGraphElement theElement,  ModelData_Transformation theTrsf,  Base_UTF16String theName) : this(EvdaRexCorePINVOKE.new_ModelData_Instance__SWIG_4(ModelData_SceneGraphElement.getCPtr(theElement), ModelData_Transformation.getCPtr(theTrsf), Base_UTF16String.getCPtr(theName)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  public ModelData_Instance( ModelData_SceneGraphElement theElement,  ModelData_Transformation theTrsf) : this(EvdaRexCorePINVOKE.new_ModelData_Instance__SWIG_5(ModelData_SceneGraphElement.getCPtr(theElement), ModelData_Transformation.getCPtr(theTrsf)), true) {
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  /// <summary>
  /// No pending-exception check follows; passing null sends a zero handle.
  /// </summary>
  public void SetReference(ModelData_SceneGraphElement theElement) {
    EvdaRexCorePINVOKE.ModelData_Instance_SetReference(swigCPtr, ModelData_SceneGraphElement.getCPtr(theElement));
  }

  public void SetTransformation( ModelData_Transformation theTrsf) {
    EvdaRexCorePINVOKE.ModelData_Instance_SetTransformation(swigCPtr, ModelData_Transformation.getCPtr(theTrsf));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "EvdaRexCorePINVOKE.ModelData_Instance_HasTransformation")]
  public bool HasTransformation() {
    bool ret = EvdaRexCorePINVOKE.ModelData_Instance_HasTransformation(swigCPtr);
    return ret;
  }

  /// <summary>
  /// Always returns a wrapper, even when HasTransformation is false; callers decide from
  /// HasTransformation whether the value matters.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806", Justification = "EvdaRexCorePINVOKE.ModelData_Instance_Transformation creates an object within unmanaged code")]
  public ModelData_Transformation Transformation() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Instance_Transformation(swigCPtr);
    return new ModelData_Transformation(cPtr, true);
  }

  /// <summary>
  /// Returns null when native code yields a zero pointer, so callers must test the result before
  /// use.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806", Justification = "EvdaRexCorePINVOKE.ModelData_Instance_ReferenceBaseConfiguration creates an object within unmanaged code")]
  public ModelData_SceneGraphElement ReferenceBaseConfiguration() {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Instance_ReferenceBaseConfiguration(swigCPtr);
    return (cPtr == IntPtr.Zero) ? null : new ModelData_SceneGraphElement(cPtr, true);
  }

  public void SetReferenceConfigurationName( Base_UTF16String theName) {
    EvdaRexCorePINVOKE.ModelData_Instance_SetReferenceConfigurationName(swigCPtr, Base_UTF16String.getCPtr(theName));
    if (EvdaRexCorePINVOKE.SWIGPendingException.Pending) {
      throw EvdaRexCorePINVOKE.SWIGPendingException.Retrieve();
    }
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806", Justification = "EvdaRexCorePINVOKE.ModelData_Instance_ReferenceConfigurationName creates an object within unmanaged code")]
  public Base_UTF16String ReferenceConfigurationName() {
    Base_UTF16String ret = new Base_UTF16String(EvdaRexCorePINVOKE.ModelData_Instance_ReferenceConfigurationName(swigCPtr), true);
    return ret;
  }

  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "EvdaRexCorePINVOKE.ModelData_Instance_GetTypeId")]
  public new static int GetTypeId() {
    int ret = EvdaRexCorePINVOKE.ModelData_Instance_GetTypeId();
    return ret;
  }

  /// <summary>
  /// A zero native result becomes null, so a failed downcast gives null rather than an exception.
  /// </summary>
  [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA1806", Justification = "EvdaRexCorePINVOKE.ModelData_Instance_Cast creates an object within unmanaged code")]
  public new static ModelData_Instance Cast(ModelData_SceneGraphElement theBase) {
    IntPtr cPtr = EvdaRexCorePINVOKE.ModelData_Instance_Cast(ModelData_SceneGraphElement.getCPtr(theBase));
    return (cPtr == IntPtr.Zero) ? null : new ModelData_Instance(cPtr, true);
  }

  /// <summary>
  /// Creates and owns a fresh native instance, which Dispose will delete.
  /// </summary>
  public ModelData_Instance() : this(new ModelData_BaseObject.initialized()) {
  }

}

}
