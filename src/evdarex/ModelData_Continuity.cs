namespace evdarex {

/// <summary>
/// Smoothness class of a curve or surface, as the native enum numbers it.
/// </summary>
public enum ModelData_Continuity : int {
}

}
