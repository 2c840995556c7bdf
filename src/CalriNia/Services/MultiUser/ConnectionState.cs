/*
 * States of the multi-user connection: local room search and joining, host or client roles, and
 * the cloud connection and session steps.
 */
namespace CalriNia.Services.MultiUser
{
    /// <summary>
    /// Connection state of the multi-user service.
    /// </summary>
    public enum ConnectionState
    {
        Disconnected,
        LocalSearchingRooms,
        LocalPendingJoin,
        ConnectedAsHost,
        ConnectedAsClient,
        CloudConnecting,
        CloudConnected,
        CloudInSession,
        Connecting,
        Connected,
        CloudSessionCreationPending,
        CloudSessionJoiningPending,
    }
}
