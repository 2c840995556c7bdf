using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Connection
{
    /// <summary>
    /// Track the session status for any given client.<br/>
    /// One connection may have many users...  (phone + ar, ipcam + phone)<br/>
    /// </summary>
    public enum ClientStatus
    {
        /// <summary>
        /// The order runs Inactive, Activating, Active, Deactivating, following a single connection
        /// lifecycle.
        /// </summary>
        Inactive,    // -- Nothing has happened, UI in connection page.
        Activating,  // -- Connection has started, UI is currently in the connection flow.
        /// <summary>
        /// Only in Active should the client be in a group and own a local entity; earlier states
        /// have neither.
        /// </summary>
        Active,      // -- Session is confirmed, UI is process of adding components to the map.
                     //    Client should be added to group, should have local entity, etc...
        Deactivating // -- Connection is being torn down.
    }
}
