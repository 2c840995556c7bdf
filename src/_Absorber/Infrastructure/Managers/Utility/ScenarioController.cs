/*
 * Builds scenario control requests (spawn, play, pause, restart) and sends each to the endpoint
 * made from the serialized ipAddr and port through ConnectionUnityWrapper. Every call parses
 * ipAddr again, so it must hold a valid IP literal or IPAddress.Parse throws FormatException
 * before anything is sent. A null scenario id is sent as an empty string.
 */
using System.Net;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Connection;
using Absorber.Protocol;
using UnityEngine;

namespace _Absorber.Infrastructure.Managers.Utility
{
    public class ScenarioController : AbsorberManager<ScenarioController>
    {
        [SerializeField] public string scenarioId;
        [SerializeField] public string ipAddr;
        [SerializeField] public int port;

        /// <summary>
        /// The scenarioId parameter shadows the serialized field of the same name, so the caller's
        /// value is the one sent. The location's latitude, longitude and altitude are copied
        /// straight into the request.
        /// </summary>
        public void SpawnObject(string scenarioId, string objectModel, Location locaition, float heading, string entityID)
        {
            var request = new SpawnObjectRequest()
            {
                ScenarioId = scenarioId ?? "",
                Latitude = locaition.Latitude,
                Longitude = locaition.Longitude,
                Altitude = locaition.Altitude,
                Heading = heading,
                ObjectModel = objectModel,
                EntityId = entityID
            };

            var endpoint = new IPEndPoint(IPAddress.Parse(ipAddr), port);
            ConnectionUnityWrapper.Instance.SendRequest(RequestRoutes.SpawnObject, endpoint, request);
        }

        public void PlayScenario(string scenarioId)
        {
            var request = new PlayScenarioRequest()
            {
                ScenarioId = scenarioId ?? ""
            };

            var endpoint = new IPEndPoint(IPAddress.Parse(ipAddr), port);
            ConnectionUnityWrapper.Instance.SendRequest(RequestRoutes.PlayScenario, endpoint, request);
        }

        public void PauseScenario(string scenarioId)
        {
            var request = new PauseScenarioRequest()
            {
                ScenarioId = scenarioId ?? ""
            };

            var endpoint = new IPEndPoint(IPAddress.Parse(ipAddr), port);
            ConnectionUnityWrapper.Instance.SendRequest(RequestRoutes.PauseScenario, endpoint, request);
        }

        /// <summary>
        /// Unlike the other requests, this one takes no argument and sends the serialized
        /// scenarioId field.
        /// </summary>
        public void ResetScenario()
        {
            var request = new RestartScenarioRequest()
            {
                ScenarioId = scenarioId ?? ""
            };

            var endpoint = new IPEndPoint(IPAddress.Parse(ipAddr), port);
            ConnectionUnityWrapper.Instance.SendRequest(RequestRoutes.RestartScenario, endpoint, request);
        }
    }
}
