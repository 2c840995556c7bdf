// Stand-in for Photon.Realtime.TypedLobby (Photon Realtime): a lobby name and type.
namespace Photon.Realtime
{
    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();

        public string Name;
        public LobbyType Type;

        public TypedLobby()
        {
        }

        public TypedLobby(string name, LobbyType type)
        {
            Name = name;
            Type = type;
        }
    }
}
