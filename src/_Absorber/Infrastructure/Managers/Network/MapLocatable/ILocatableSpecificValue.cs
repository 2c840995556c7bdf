namespace _Absorber.Infrastructure.Managers.Network.MapLocatable
{
    /// <summary>
    /// A networked value that belongs to one map locatable instance, named by the instance's guid;
    /// MapLocatableValuesNetworkManager hands a value only to the selected locatable with that guid.
    /// </summary>
    public interface ILocatableSpecificValue
    {
        long InstanceGuid { get; set; }
    }
}
