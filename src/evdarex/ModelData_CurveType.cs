namespace evdarex {

/// <summary>
/// Kind of a 3D or 2D curve, as the native enum numbers it.
/// </summary>
public enum ModelData_CurveType : int {
}

}
