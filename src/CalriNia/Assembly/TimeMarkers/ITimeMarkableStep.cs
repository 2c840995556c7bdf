namespace CalriNia.Assembly.TimeMarkers
{
    /// <summary>
    /// A step of an assembly that can carry a time marker: an attachable part (screws included) or
    /// the data of a modular step. The registry keys its markers by these steps.
    /// </summary>
    public interface ITimeMarkableStep
    {
    }
}
