namespace evdarex
{
/** 
 * <calcname>Texture wrap mode.</calcname>
 * Defines how CAD Exchanger should use texture data over intervals that fall outside [0,1] for texture coordinates S, T, or R.
 */
 public enum ModelData_TextureWrapMode : int
 {
/// <summary>
/// As value zero, ClampToEdge is what an uninitialized field holds.
/// </summary>
ModelData_TWM_ClampToEdge = 0,
ModelData_TWM_Repeat = 1,
ModelData_TWM_MirroredRepeat = 2
 }
}
