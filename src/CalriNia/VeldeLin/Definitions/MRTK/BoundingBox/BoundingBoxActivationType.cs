/*
 * Ways a bounding box can be activated, from ActivateOnStart (0) to ActivateManually (4).
 */
namespace CalriNia.VeldeLin.Definitions.MRTK.BoundingBox
{
    public enum BoundingBoxActivationType
    {
        ActivateOnStart,
        ActivateByProximity,
        ActivateByPointer,
        ActivateByProximityAndPointer,
        ActivateManually
    }
}
