// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.DataChannelDescription (streaming SDK): name, version and delivery of a data channel type.
using System;
using CalriNia.Isar.Native;

namespace CalriNia.Isar
{
    public class DataChannelDescription
    {
        public DataChannelDescription(Type channelType, string name, IsarVersion version, ChannelPriority priority, bool ordered, bool reliable)
        {
            ChannelType = channelType;
            Name = name;
            Version = version;
            Priority = priority;
            Ordered = ordered;
            Reliable = reliable;
        }

        public Type ChannelType { get; }
        public string Name { get; }
        public IsarVersion Version { get; }
        public ChannelPriority Priority { get; }
        public bool Ordered { get; }
        public bool Reliable { get; }
    }
}
