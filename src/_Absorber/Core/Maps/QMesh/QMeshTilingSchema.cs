/*
 * Tiling schemes for QMesh tiles; TMS is zero and the default.
 */
namespace _Absorber.Core.Maps.QMesh
{
    public enum QMeshTilingSchema
    {
        TMS,
        SlippyMap
    }
}
