// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.Native.ChannelPriority (streaming SDK): delivery priority of a data channel.
namespace CalriNia.Isar.Native
{
    public enum ChannelPriority
    {
        Low,
        Regular,
        High
    }
}
