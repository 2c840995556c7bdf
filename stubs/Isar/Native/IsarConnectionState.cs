// Stand-in for the Isar remote-rendering SDK's CalriNia.Isar.Native.IsarConnectionState (streaming SDK): state of the connection to a streaming client.
namespace CalriNia.Isar.Native
{
    public enum IsarConnectionState
    {
        Disconnected,
        Connecting,
        Connected
    }
}
