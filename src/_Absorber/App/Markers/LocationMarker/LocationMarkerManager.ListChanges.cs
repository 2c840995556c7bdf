using System;
using Unity.Netcode;

namespace _Absorber.App.Markers.LocationMarker
{
    public partial class LocationMarkerManager
    {
        /// <summary>
        /// A marker added to or changed in the shared list gets its text on the marker object once
        /// that object is known locally; removals and clears need nothing here.
        /// </summary>
        private void NetworkMarkers_OnListChanged(NetworkListEvent<NetworkLocationMaker> changeEvent)
        {
            switch (changeEvent.Type)
            {
                case NetworkListEvent<NetworkLocationMaker>.EventType.Add:
                case NetworkListEvent<NetworkLocationMaker>.EventType.Insert:
                case NetworkListEvent<NetworkLocationMaker>.EventType.Value:
                    StartCoroutine(UpdateMarkerTextLogic(changeEvent.Value.owner, changeEvent.Value.text));
                    break;
            }
        }

        public partial struct NetworkLocationMaker
        {
            public bool Equals(NetworkLocationMaker other)
            {
                return name.Equals(other.name) && text.Equals(other.text) && layerName.Equals(other.layerName)
                       && location.Equals(other.location) && owner.Equals(other.owner);
            }

            public override bool Equals(object obj) => obj is NetworkLocationMaker other && Equals(other);

            public override int GetHashCode() => HashCode.Combine(name, text, layerName, location, owner);
        }
    }
}
