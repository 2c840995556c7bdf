/*
 * Length unit choice: mm is 0 and the default, then cm and m.
 */
namespace CalriNia.ARES.Systems.ObjectInteraction.ObjectTracking.Settings
{
    public enum TrackingMetric
    {
        mm,
        cm,
        m
    }
}
