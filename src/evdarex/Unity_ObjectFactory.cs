namespace evdarex {

using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds Unity GameObjects from a model that a reader has filled. Stands in for the CAD SDK's
/// Unity integration, which is not here: the native model gives no elements, so only the root
/// object is made, and it is handed to the callback on the calling (main) thread.
/// </summary>
public class Unity_ObjectFactory {
  private readonly Unity_ObjectFactoryParameters myParameters = new Unity_ObjectFactoryParameters();
  private readonly Base_ProgressStatus myProgressStatus = new Base_ProgressStatus();
  private Base_ProgressStatus.Observer myObserver;

  public Unity_ObjectFactoryParameters Parameters() {
    return myParameters;
  }

  public Base_ProgressStatus ProgressStatus() {
    return myProgressStatus;
  }

  public void SetProgressStatusObserver(Base_ProgressStatus.Observer theObserver) {
    if (myObserver != null) {
      myProgressStatus.Unregister(myObserver);
    }
    myObserver = theObserver;
    if (theObserver != null) {
      myProgressStatus.Register(theObserver);
    }
  }

  /// <summary>
  /// Creates the root object named theRootName, fills theLookup with each created object and its
  /// scene graph element, and calls theOnCreated with the root.
  /// </summary>
  public void CreateAsync(ModelData_Model theModel, string theRootName, Action<GameObject> theOnCreated, Dictionary<GameObject, ModelData_SceneGraphElement> theLookup) {
    var root = new GameObject(theRootName);
    root.transform.localScale = Vector3.one * myParameters.ScaleFactor;
    theOnCreated?.Invoke(root);
  }
}

}
