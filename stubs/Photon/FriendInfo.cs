// Stand-in for Photon.Realtime.FriendInfo (Photon Realtime): online state of a friend.
namespace Photon.Realtime
{
    public class FriendInfo
    {
        public string UserId { get; internal set; }

        public bool IsOnline { get; internal set; }

        public string Room { get; internal set; }

        public bool IsInRoom => IsOnline && !string.IsNullOrEmpty(Room);
    }
}
