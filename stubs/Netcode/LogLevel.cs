// Stand-in for Unity.Netcode.LogLevel (Netcode for GameObjects): how much Netcode logs.
namespace Unity.Netcode
{
    public enum LogLevel
    {
        Developer,
        Normal,
        Error,
        Nothing
    }
}
