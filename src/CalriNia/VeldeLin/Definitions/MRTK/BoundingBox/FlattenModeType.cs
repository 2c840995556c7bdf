/*
 * Flattening options, from DoNotFlatten (0) to FlattenAuto (4).
 */
namespace CalriNia.VeldeLin.Definitions.MRTK.BoundingBox
{
    public enum FlattenModeType
    {
        DoNotFlatten,
        FlattenX,
        FlattenY,
        FlattenZ,
        FlattenAuto
    }
}
