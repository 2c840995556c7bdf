using _Absorber.Core.Maps.Locations;

namespace _Absorber.Core.Simulations.Data
{
    /// <summary>
    /// Payload of a spawn-object UI event: what to create in which scenario, where and facing
    /// which way.
    /// </summary>
    public struct SimulationSpawnObjectData
    {
        public Location location;
        public float heading;
        public string classType;
        public string scenarioID;
        public string entityID;
    }
}
