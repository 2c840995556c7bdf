namespace evdarex
{
/** 
 * <calcname>Texture type</calcname>
 * Defines the purpose of the image mapped on a surface
 */
 public enum ModelData_TextureType : int
 {
/// <summary>
/// Unknown is zero, so a default-initialized value reads as Unknown.
/// </summary>
ModelData_TT_Unknown = 0,
ModelData_TT_DiffuseMap = 1,
ModelData_TT_SpecularMap = 2,
ModelData_TT_EmissiveMap = 3,
ModelData_TT_BumpMap = 4,
ModelData_TT_NormalMap = 5,
ModelData_TT_DisplacementMap = 6,
ModelData_TT_SphereEnvironmentMap = 7
 }
}
