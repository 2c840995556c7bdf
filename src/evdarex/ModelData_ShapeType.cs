namespace evdarex {

/// <summary>
/// Kind of a B-rep shape, as the native enum numbers it.
/// </summary>
public enum ModelData_ShapeType : int {
}

}
