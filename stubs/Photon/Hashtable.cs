// Stand-in for ExitGames.Client.Photon.Hashtable (Photon): the key/value table used for room and player properties.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable()
        {
        }

        public Hashtable(int capacity) : base(capacity)
        {
        }

        public new object this[object key]
        {
            get => TryGetValue(key, out var value) ? value : null;
            set => base[key] = value;
        }
    }
}
