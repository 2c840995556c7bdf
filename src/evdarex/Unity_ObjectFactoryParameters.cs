namespace evdarex {

using UnityEngine;

/// <summary>
/// How Unity_ObjectFactory builds GameObjects: the shader of the created materials, whether PMI
/// is imported and the scale applied to the model.
/// </summary>
public class Unity_ObjectFactoryParameters {
  public Shader Shader { get; private set; }
  public bool ImportPMI { get; private set; }
  public float ScaleFactor { get; private set; } = 1.0f;

  public void SetShader(Shader theShader) {
    Shader = theShader;
  }

  public void SetImportPMI(bool theImportPMI) {
    ImportPMI = theImportPMI;
  }

  public void SetScaleFactor(float theScaleFactor) {
    ScaleFactor = theScaleFactor;
  }
}

}
