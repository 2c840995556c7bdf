/*
 * Makes the killing of a map locatable trigger an artillery strike request at its position. On the
 * server only, InitComponent subscribes to the locatable's kill event. When the event fires,
 * OnKillDelegate sends the serialized strike settings, the locatable's map coordinates and fixed
 * plane and condition values through the connection wrapper singleton. Clients never subscribe, so
 * they never send.
 */
#region

using System;
using System.Collections;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Request;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Sirenix.OdinInspector;
using UnityEngine;

#endregion

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components
{
    [AbsLog]
    [CreateAssetMenu(fileName = "ArtilleryStrikeRequestComponent",
        menuName = "ScriptableObjects/Factory/Simulation/ArtilleryStrikeRequestComponent")]
    public class ArtilleryStrikeRequestComponent : MapLocatableComponent
    {
        /// <summary>
        /// Sent unchanged as the strike type string and written to the debug log before sending.
        /// </summary>
        [SerializeField] private string artilleryStrikeType;
        [SerializeField] private int radius;
        /// <summary>
        /// Defaults to one gun; every other serialized number defaults to 0 unless it is set in the
        /// asset.
        /// </summary>
        [SerializeField] private int guns = 1;
        [SerializeField] private int rounds;
        [SerializeField] private int roundsDelay;
        [SerializeField] private int reload;
        [SerializeField] private int startDelay;

        private const string PlaneType = "vbs2_gb_raf_gr4";
        private const int PlaneDirection = 180;
        private const string ConditionCommand = "true";

        public override void InitComponent(MapLocatableFactoryBlueprint blueprint,
            UniversalMapLocatable mapLocatable)
        {
            // Clients return before subscribing, so only the server instance reacts to the kill
            // and sends a request.
            if (Unity.Netcode.NetworkManager.Singleton.IsServer == false)
                return;

            //add listener on kill
            mapLocatable.OnKill += OnKillDelegate;
        }

        private void OnKillDelegate(IKillable owner)
        {
            // The event passes an IKillable; any owner that is not a UniversalMapLocatable is
            // ignored and no request is sent.
            if (owner is not UniversalMapLocatable locatable) return;

            Logger.Debug(this, "Sending ArtilleryStrikeRequest of type " + artilleryStrikeType);
            // The argument order differs from the field declaration order: rounds comes before
            // guns here. Keep this order in step with SendArtilleryStrikeRequest's parameters.
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendArtilleryStrikeRequest(artilleryStrikeType,
                locatable.MapCoords, radius, rounds, guns, roundsDelay, reload, startDelay, PlaneType, PlaneDirection,
                ConditionCommand);
        }

        private readonly IEnumerable _artilleryTypes = new ValueDropdownList<string>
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
            "bomb_5000"
        };

        #region LoggerEntity

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<ArtilleryStrikeRequestComponent>());

        private static ILogger Logger => _loggerLazy.Value;

        /// <summary>
        /// Runs at the start of each play session; a logger cached by a previous session is
        /// replaced, because static fields can survive between sessions when domain reload is off.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<ArtilleryStrikeRequestComponent>());
        }

        #endregion
    }
}
