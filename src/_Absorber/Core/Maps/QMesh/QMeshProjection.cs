/*
 * Projection choices for QMesh tiles; Geodetic is zero and the default.
 */
namespace _Absorber.Core.Maps.QMesh
{
    public enum QMeshProjection
    {
        Geodetic,
        WebMercator
    }
}
