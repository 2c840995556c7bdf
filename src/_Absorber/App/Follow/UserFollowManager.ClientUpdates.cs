/*
 * Keeps the manager's user entries in step with changes to the networked client status dictionary.
 */
using _Absorber.Core.User;
using Unity.Netcode;

namespace _Absorber.App.Follow
{
    public partial class UserFollowManager
    {
        /// <summary>
        /// Follows the shared client status dictionary: new clients are added, changed ones
        /// updated and departed ones removed (a followed client is let go first).
        /// </summary>
        private void OnClientUpdated(NetworkDictionaryEvent<ulong, NetworkedUserStatus> changeEvent)
        {
            switch (changeEvent.Type)
            {
                case NetworkDictionaryEvent<ulong, NetworkedUserStatus>.EventType.Add:
                    AddUser(changeEvent.Key, changeEvent.Value);
                    break;
                case NetworkDictionaryEvent<ulong, NetworkedUserStatus>.EventType.Value:
                    UpdateClient(changeEvent.Key, changeEvent.Value);
                    break;
                case NetworkDictionaryEvent<ulong, NetworkedUserStatus>.EventType.Remove:
                    // The follow ends before the entry is removed, so StopFollow runs while the
                    // followed user is still known.
                    if (CurrentFollowTarget == changeEvent.Key) StopFollow();
                    RemoveUser(changeEvent.Key);
                    break;
                case NetworkDictionaryEvent<ulong, NetworkedUserStatus>.EventType.Clear:
                    // A clear drops every client, so any follow ends first.
                    if (CurrentFollowTarget != null) StopFollow();
                    // The keys are copied into a new list first, so the loop does not enumerate
                    // UsersStatus while RemoveUser works on it.
                    foreach (var client in new System.Collections.Generic.List<ulong>(UsersStatus.Keys))
                        RemoveUser(client);
                    break;
            }
        }
    }
}
