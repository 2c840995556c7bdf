namespace evdarex {

/// <summary>
/// Filter used when a texture is magnified, as the native enum numbers it.
/// </summary>
public enum ModelData_TextureMagnificationFilter : int {
}

}
