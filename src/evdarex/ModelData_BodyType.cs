namespace evdarex {

/// <summary>
/// Kind of a B-rep body, as the native enum numbers it.
/// </summary>
public enum ModelData_BodyType : int {
}

}
