/// <summary>
/// Contract for a service descriptor: its provider service type and name.
/// </summary>
public interface IServiceDefinition
{
    public ServiceProvider.ServiceType Type       { get; set; }
    public string                      ServiceName { get; set; }
}
