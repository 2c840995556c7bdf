namespace evdarex {

/// <summary>
/// How texture coordinates are produced, as the native enum numbers it.
/// </summary>
public enum ModelData_TextureMappingMode : int {
}

}
