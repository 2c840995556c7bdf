/*
 * Sends activation requests for a Unity device through the shared connection wrapper. Each
 * extension builds a request holding only the device id and passes it, with the device data, to
 * SendRequest under its own route.
 */
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using Absorber.Protocol;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Devices.Extensions
{
    public static class VELVONORequestExtensions
    {
        /// <summary>
        /// Track and engage requests carry only the device id; routing uses the device data.
        /// </summary>
        public static void SendTrackRequest(this UnityDevice device)
        {
            var request = new TrackActivationRequest{ DeviceId = device.DeviceId };
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRequest(RequestRoutes.TrackActivation, device.DeviceData, request);
        }
        
        /// <summary>
        /// Mirrors SendTrackRequest, differing only in the request type and the route constant.
        /// </summary>
        public static void SendEngageRequest(this UnityDevice device)
        {
            var request = new EngageActivationRequest{ DeviceId = device.DeviceId };
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendRequest(RequestRoutes.EngageActivation, device.DeviceData, request);
        }
    }
}
