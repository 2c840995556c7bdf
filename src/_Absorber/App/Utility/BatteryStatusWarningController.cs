/*
 * Watches the headset battery level reported by AbsClientStatusManager and warns the user when it
 * drops. After a 30 second start-up wait, it checks the percentage every 5 seconds until this
 * object is destroyed or the status manager despawns. Entering the low band (11 to 20) or the
 * critical band (1 to 10) shows a forever-duration warning popup and sends a push notification
 * through AbsServerMessageDispatcher. The stored status makes each band fire once per entry, and
 * any other value resets it to Normal.
 */
using System;
using System.Threading;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Network;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.Popup;
using _Absorber.Core.Popup.Abstract;
using _Absorber.Core.User;
using _Absorber.Infrastructure.Managers.AlignmentAdjustment.Rooms;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Popup;
using Cysharp.Threading.Tasks;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Netcode;
using UnityEngine;
using ZLogger;

namespace _Absorber.App.Utility
{
    [AbsLog]
    public class BatteryStatusWarningController : MonoBehaviour
    {
        private enum BatteryStatus
        {
            Normal,
            Low,
            Critical,
        }

        /// <summary>
        /// Created on first use and shared by every instance, because the field is static.
        /// </summary>
        private static readonly Lazy<IPopupData> LowPopupInformation = new(() => new MessagePopup()
            .SetContent(LowBatteryMessage)
            .SetDuration(PopupDuration.Forever)
            .SetMessageType(PopupMessageType.Warning));

        private static readonly Lazy<IPopupData> CriticalPopupInformation = new(() => new MessagePopup()
            .SetContent(CriticalBatteryMessage)
            .SetDuration(PopupDuration.Forever)
            .SetMessageType(PopupMessageType.Warning));

        /// <summary>
        /// The last band that raised a warning. ProcessBatteryStatus compares against it so that a
        /// band warns only once until the level leaves it.
        /// </summary>
        private BatteryStatus _currentBatteryStatus = BatteryStatus.Normal;
        
        private const string LowBatteryMessage = "Headset Battery Low";
        private const string CriticalBatteryMessage = "Headset Battery Critical!";

        private void Start()
        {
            // Without the status manager there is no battery data and no despawn token, so the
            // routine is never started.
            if (AbsClientStatusManager.Instance == null)
            {
                Logger.Error(this, "AbsClientStatusManager not found! Cannot process battery status!");
                return;
            }

            // The routine stops when either this object is destroyed or the status manager
            // despawns.
            var batteryStatusSource = CancellationTokenSource.CreateLinkedTokenSource(
                destroyCancellationToken, AbsClientStatusManager.Instance.GetCancellationTokenOnDespawn());
            BatteryStatusRoutine(batteryStatusSource.Token).Forget();
        }

        private async UniTaskVoid BatteryStatusRoutine(CancellationToken token)
        {
            //Wait for Client Status Manager to init
            await UniTask.Delay(TimeSpan.FromSeconds(30), cancellationToken: token);

            while (!token.IsCancellationRequested)
            {
                ProcessBatteryStatus();
                // Polls every 5000 ms; a cancellation during the wait ends the loop.
                await UniTask.Delay(5000, cancellationToken: token);
            }
        }

        private void ProcessBatteryStatus()
        {
            NetworkedUserStatus status = AbsClientStatusManager.Instance.CurrentStatus;
            NetworkedPlatformStatus platformStatus = status.Platform;
            // Worked cases: 15 gives Low and 8 gives Critical, while 25, 0 or a negative value
            // fall to default and reset to Normal.
            switch (platformStatus.BatteryPercentage)
            {
                case <= 20 and > 10:
                    // Only a change into Low warns. Staying at 18 on later polls does nothing, but
                    // rising from Critical back to 15 warns Low again.
                    if(_currentBatteryStatus != BatteryStatus.Low)
                    {
                        //Set the _currentBatteryStatus
                        _currentBatteryStatus = BatteryStatus.Low;
                        LowPopupInformation.Value.Show();
                        //Send Push Notification
                        NetworkedMessageNotificationResponse msg = BuildPushNotification(LowBatteryMessage);
                        AbsServerMessageDispatcher.Instance.SendPushNotification(msg);
                    }
                    break;
                
                case <= 10 and > 0:
                    if(_currentBatteryStatus != BatteryStatus.Critical)
                    {
                        //Set the _currentBatteryStatus
                        _currentBatteryStatus = BatteryStatus.Critical;
                        CriticalPopupInformation.Value.Show();
                        //Send Push Notification
                        NetworkedMessageNotificationResponse msg = BuildPushNotification(CriticalBatteryMessage);
                        AbsServerMessageDispatcher.Instance.SendPushNotification(msg);
                    }
                    break;
                // Resetting here lets a later drop into either band warn again.
                default:
                    _currentBatteryStatus = BatteryStatus.Normal;
                    break;
            }
        }

        private static NetworkedMessageNotificationResponse BuildPushNotification(string text)
        {
            try
            {
                //Get the clientId of the calling client.
                uint clientId = 0;
                // clientId stays 0 when the Netcode local client id cannot be converted.
                if (AbsorberNetworkManager.Instance.NetIdToClientId(NetworkManager.Singleton.LocalClientId, out uint convertedId))
                {
                    clientId = convertedId;
                }
                
                var msg = new NetworkedMessageNotificationResponse
                {
                    NotificationLevel = LogType.Warning,
                    RoomId = AlignmentSpaceMembershipManager.Instance.GetClientAlignmentSpace(),
                    Text = text,
                    UserId = clientId,
                };
                return msg;
            }
            catch (Exception e)
            {
                // On any failure the error is logged and a default message is returned, which
                // ProcessBatteryStatus still sends.
                Logger.ZLogError($"Error building push message: {e}");
                return new NetworkedMessageNotificationResponse();
            }
        }
        
        //Generated
        private static ILogger Logger => _loggerLazy.Value;

        [global::UnityEngine.RuntimeInitializeOnLoadMethod(UnityEngine.RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<BatteryStatusWarningController>());
      }

        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<BatteryStatusWarningController>());
    }
}
