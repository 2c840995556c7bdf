namespace evdarex {

/// <summary>
/// Selects which representation of a part is asked for.
/// </summary>
public enum ModelData_RepresentationMask : int {
  ModelData_RM_Poly = 1
}

}
