/*
 * Turns a tool drop into an artillery strike request built from inspector-set parameters. A world
 * position is first converted to a map location. On the server the request goes straight out
 * through the connection singleton. A client instead passes the location to the server by RPC, and
 * the server then sends the same request and despawns the tool. Relocate also subscribes to
 * EndInteraction, so the object despawns when the user releases it.
 */
using System.Collections;
using System.Collections.Generic;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Request;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using Sirenix.OdinInspector;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.XR.Hands;
using Cysharp.Threading.Tasks ;

namespace _Absorber.Infrastructure.Managers.Network.Tools
{
    public class ArtilleryStrikeTool : AbsorberTool
    {
        [SerializeField] string artilleryStikeType;
        readonly IEnumerable _artilleryTypes = new ValueDropdownList<string>()
                                            {
                                                "mortar_60_he",
                                                "mortar_81_he",
                                                "mortar_120_he",
                                                "arty_105_he",
                                                "arty_105_dpicm",
                                                "arty_105_sarin_gas",
                                                "arty_155_he",
                                                "arty_155_dpicm",
                                                "Illumination",
                                                "Smoke",
                                                "bomb_1000",
                                                "bomb_4000",
                                                "bomb_5000",
                                            };
        
        [SerializeField] int radius;
        [SerializeField] int rounds;
        [SerializeField] int guns = 1;
        [SerializeField] int roundsDelay;
        [SerializeField] int reload;
        [SerializeField] int startDelay;
        [SerializeField] bool usePlane;
        
        const string planeType = "vbs2_gb_raf_gr4" ;
        const int planeDirection = 180 ;
        const string conditionCommand = "true" ;
        

        /// <summary>
        /// The tool has no map presence of its own, so callers receive null.
        /// </summary>
        public override UniversalMapLocatable GetMapLocatable()  {
            return null ;
        }

        public override void Relocate(Location location)
        {
            // The handler is added on every Relocate call; releasing the tool later despawns its
            // network object.
            EndInteraction += ArtilleryStrikeTool_EndInteraction;
            if (IsServer)
            {
                // An empty plane string is sent when usePlane is off; planeDirection and
                // conditionCommand are always passed as fixed constants.
                string plane = usePlane ? planeType : "";
                RequestExtentions.SendArtilleryStrikeRequest(MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance, artilleryStikeType, location, radius, rounds, guns, roundsDelay, reload, startDelay, plane, planeDirection, conditionCommand);
            }
            else
            {
                // Location is not a network-serializable type, so it is converted to
                // NetworkLocation for the RPC and converted back on the server.
                SendArtilleryStrikeRequest_ServerRPC(location.ToNetworkLocation());
            }
        }

        void ArtilleryStrikeTool_EndInteraction(Handedness handedness)
        {
            NetworkObject.Despawn();
        }

        public override void Relocate(UnityEngine.Vector3 position)
        {
            // World-space positions are mapped through the LocationMapService singleton, so this
            // overload depends on that service existing in the scene.
            NetworkLocation loc = MonoBehaviourSingleton<LocationMapService>.Instance.WorldToMapLocation(position);
            Relocate(loc);
        }

        /// <summary>
        /// RequireOwnership is false, so any client can trigger the strike, not only the tool's
        /// owner.
        /// </summary>
        [ServerRpc(RequireOwnership=false)]
        void SendArtilleryStrikeRequest_ServerRPC( NetworkLocation loc ) 
        {
            Location location = loc.ToLocation();
            string plane = usePlane ? planeType : "";
            RequestExtentions.SendArtilleryStrikeRequest(MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance, artilleryStikeType, location, radius, rounds, guns, roundsDelay, reload, startDelay, plane, planeDirection, conditionCommand);
            
            // The server despawns after sending, so a strike raised by a client removes the tool
            // for everyone.
            NetworkObject.Despawn();
        }
    }
}
