namespace evdarex {

/// <summary>
/// Orientation of a B-rep shape, as the native enum numbers it.
/// </summary>
public enum ModelData_ShapeOrientation : int {
}

}
