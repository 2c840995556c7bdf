/*
 * Comparison axes; the no-axis member is spelled Non and comes last, value 3.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.CompareTool
{
    public enum CompareAxis
    {
        XAxis,
        YAxis,
        ZAxis,
        Non
    }
}
