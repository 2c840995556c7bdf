using System;
using Unity.Collections;

namespace _Absorber.Infrastructure.Managers.Network.Maps.Layers.Abstract
{
    /// <summary>
    /// One networked map layer entry: the layer (service) name and whether it is switched on.
    /// Entries are equal when their names are equal; the state is not compared.
    /// </summary>
    public interface INetworkLayerData : IEquatable<INetworkLayerData>, IEquatable<string>
    {
        FixedString64Bytes Name { get; init; }
        bool State { get; set; }
    }
}
