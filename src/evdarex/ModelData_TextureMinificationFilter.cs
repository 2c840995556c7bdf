namespace evdarex
{
/** 
 * <calcname>Texture minification filter</calcname>
 * Specifies how EVDAREX should perform minification in case the texture size is larger than
 * the surface size.
 */
 public enum ModelData_TextureMinificationFilter : int
 {
ModelData_TMinF_Nearest = 0,
/// <summary>
/// First word filters within a mipmap level; second chooses or blends between levels.
/// </summary>
ModelData_TMinF_NearestMipMapNearest = 1,
ModelData_TMinF_NearestMipMapLinear = 2,
ModelData_TMinF_Linear = 3,
ModelData_TMinF_LinearMipMapNearest = 4,
ModelData_TMinF_LinearMipMapLinear = 5
 }
}
