namespace _Absorber.Core.Simulations.Data
{
    /// <summary>
    /// Payload of a despawn-object UI event: which entity leaves which scenario.
    /// </summary>
    public struct SimulationDespawnObjectData
    {
        public string scenarioID;
        public string entityID;
    }
}
