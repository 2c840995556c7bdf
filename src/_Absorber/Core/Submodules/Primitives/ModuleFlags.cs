using System;

namespace _Absorber.Core.Submodules.Primitives
{
    /// <summary>
    /// Feature modules the licence unlocks (its feature hash read as flags). Without a licence
    /// none is set.
    /// </summary>
    [Flags]
    public enum ModuleFlags : uint
    {
        None = 0,
        Bronze = 1 << 0,
        SimulationModule = 1 << 1,
        EditMode = 1 << 2,
        SaveLoadEnabled = 1 << 3,
        Persistence = 1 << 4
    }
}
