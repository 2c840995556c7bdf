/*
 * Lets C# subclasses receive native callbacks for each kind of texture. A subclass overrides the
 * two Apply overloads. The public constructor creates a native visitor and connects it to
 * delegates that wrap each incoming pointer as a ModelData_FileTexture or ModelData_PixMapTexture
 * and call the matching override. Instances are passed to ModelData_TextureSet.Accept.
 */
namespace evdarex {

using System;
using System.Runtime.InteropServices;

public abstract class ModelData_TextureVisitor : IDisposable {
  private HandleRef swigCPtr;
  protected bool swigCMemOwn;
  /// <summary>
  /// Held in fields so the delegates stay reachable for as long as this visitor does, while native
  /// code keeps them.
  /// </summary>
  private SwigDelegateModelData_TextureVisitor_0 swigDelegate0;
  private SwigDelegateModelData_TextureVisitor_1 swigDelegate1;

  public abstract void Apply(ModelData_FileTexture theTexture);
  public abstract void Apply(ModelData_PixMapTexture theTexture);

  public ModelData_TextureVisitor(IntPtr cPtr, bool cMemoryOwn) {
    swigCMemOwn = cMemoryOwn;
    swigCPtr = new HandleRef(this, cPtr);
  }

  public static HandleRef getCPtr(ModelData_TextureVisitor obj) {
    return (obj == null) ? new HandleRef(null, IntPtr.Zero) : obj.swigCPtr;
  }

  ~ModelData_TextureVisitor() {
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
          EvdaRexCorePINVOKE.delete_ModelData_TextureVisitor_csharp(swigCPtr);
        }
        swigCPtr = new HandleRef(null, IntPtr.Zero);
      }
    }
  }

  public ModelData_TextureVisitor() : this(EvdaRexCorePINVOKE.new_ModelData_TextureVisitor_csharp(), true) {
    SwigDirectorConnect();
  }

  /// <summary>
  /// A delegate is created only for an overload that the runtime type declares below this class;
  /// one left null is passed as null to the connect call.
  /// </summary>
  private void SwigDirectorConnect() {
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes0))
      swigDelegate0 = new SwigDelegateModelData_TextureVisitor_0(SwigDirectorMethodApply__SWIG_0);
    if (SwigDerivedClassHasMethod("Apply", swigMethodTypes1))
      swigDelegate1 = new SwigDelegateModelData_TextureVisitor_1(SwigDirectorMethodApply__SWIG_1);
    EvdaRexCorePINVOKE.ModelData_TextureVisitor_director_connect(swigCPtr, swigDelegate0, swigDelegate1);
  }

  private bool SwigDerivedClassHasMethod(string methodName, Type[] methodTypes) {
    // The lookup matches the exact parameter types in swigMethodTypes0 or swigMethodTypes1 and
    // searches both public and non-public instance methods.
    System.Reflection.MethodInfo methodInfo = this.GetType().GetMethod(methodName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, methodTypes, null);
    bool hasDerivedMethod = methodInfo.DeclaringType.IsSubclassOf(typeof(ModelData_TextureVisitor));
    return hasDerivedMethod;
  }

  private void SwigDirectorMethodApply__SWIG_0(IntPtr theTexture) {
    // The texture wrapper is created as owner of the pointer; a zero pointer reaches the override
    // as null.
    Apply((theTexture == IntPtr.Zero) ? null : new ModelData_FileTexture(theTexture, true));
  }

  private void SwigDirectorMethodApply__SWIG_1(IntPtr theTexture) {
    Apply((theTexture == IntPtr.Zero) ? null : new ModelData_PixMapTexture(theTexture, true));
  }

  private static Type[] swigMethodTypes0 = new Type[] { typeof(ModelData_FileTexture) };
  private static Type[] swigMethodTypes1 = new Type[] { typeof(ModelData_PixMapTexture) };
  public delegate void SwigDelegateModelData_TextureVisitor_0(IntPtr theTexture);
  public delegate void SwigDelegateModelData_TextureVisitor_1(IntPtr theTexture);
}

}
