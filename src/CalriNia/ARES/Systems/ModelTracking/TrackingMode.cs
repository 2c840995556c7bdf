/*
 * Tracking modes; Default is an alias of SingleModel, so both equal 0.
 */
namespace CalriNia.ARES.Systems.ModelTracking
{
    public enum TrackingMode
    {
        SingleModel,
        AllModels,
        Default = SingleModel,
    }
}
