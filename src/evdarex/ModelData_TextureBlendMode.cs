namespace evdarex {

/// <summary>
/// How a texture is blended with the base colour, as the native enum numbers it.
/// </summary>
public enum ModelData_TextureBlendMode : int {
}

}
