/*
 * Contract for a device data model: initialize, report readiness, turn an identification message
 * into a blueprint, and add blueprints to the map.
 */
namespace _Absorber.Infrastructure.Devices.Abstract
{
    public interface IDeviceDataModel
    {
        public void InitDataModel();
        public bool IsReady { get; }
        _Absorber.Infrastructure.Managers.MapLocatables.Factory.Blueprint.DeviceFactoryBlueprint GetBlueprintFromIdentification(Absorber.Protocol.Identification message);
        public void AddBlueprintToMap(_Absorber.Infrastructure.Managers.MapLocatables.Factory.Blueprint.DeviceFactoryBlueprint blueprint);
    }
}
