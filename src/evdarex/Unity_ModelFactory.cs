namespace evdarex {

using UnityEngine;

/// <summary>
/// Builds a model from Unity scene objects, for the writers to export. Stands in for the CAD SDK's
/// Unity integration, which is not here: the model gets the scene's name and no elements.
/// </summary>
public class Unity_ModelFactory {
  public ModelData_Model Create(GameObject[] theRootObjects, string theName) {
    var model = new ModelData_Model();
    model.SetName(new Base_UTF16String(theName));
    return model;
  }
}

}
