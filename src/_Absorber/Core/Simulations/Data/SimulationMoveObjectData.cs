using _Absorber.Core.Maps.Locations;

namespace _Absorber.Core.Simulations.Data
{
    /// <summary>
    /// Payload of a move-object UI event: the simulated entity's new location and heading.
    /// </summary>
    public struct SimulationMoveObjectData
    {
        public string entityID;
        public Location location;
        public float heading;
        public string scenarioID;
    }
}
