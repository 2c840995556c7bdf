namespace evdarex {

/// <summary>
/// Kind of a surface, as the native enum numbers it.
/// </summary>
public enum ModelData_SurfaceType : int {
}

}
