/*
 * Keeps at most one alignment prefab instance in the scene, and only while QR code tracking is
 * inactive. Awake subscribes to QR tracking updates and replays the last stored update if there is
 * one, otherwise it spawns the default prefab straight away. An update whose data is the boolean
 * false clears the QR flag and respawns the prefab; any other data, including non-boolean data,
 * sets the flag and destroys the instance. Headless runs never spawn anything.
 */
using System.Collections.Generic;
using _Absorber.Core.Events.AbsorberUI;
using JetBrains.Annotations;
using _Absorber.Core.Singleton;
using _Absorber.Core.Testing;
using Sirenix.OdinInspector;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.Events;

namespace _Absorber.App.Components.Absorber.Model.Alignment
{
    [UsedImplicitly]
    public class AlignmentStratagyPicker : SerializedMonoBehaviour
    {
        /// <summary>
        /// Prefabs to choose from; the index returned by PickStratagy must be within this list, or
        /// Instantiate's indexer throws.
        /// </summary>
        [SerializeField] private List<GameObject> AlignmentStratagies = new List<GameObject>();
        [SerializeField] private int defaultStratagy = 0;

        private GameObject currentStratagy = null;
        private bool qrActive;

        private void Awake() {
            AbsorberUIEventHandler.Instance.SubscribeToEvent(EventUIType.QRCodeTrackingUpdate, OnQRFound);
            if (AbsorberUIEventHandler.Instance.TryGetMetadata(EventUIType.QRCodeTrackingUpdate,
                out var metaData)) {
                OnQRFound(metaData);
            }
            else {
                CreateStratagy();
            }
        }

        private void OnDestroy() {
            AbsorberUIEventHandler.Instance.UnsubscribeToEvent(EventUIType.QRCodeTrackingUpdate, OnQRFound);
        }

        private void OnQRFound(AbsorberUIEventData eventData)
        {
            // Only a boolean false counts as inactive; true, null or any other payload takes the
            // active branch.
            if (eventData.Data is bool active && !active)
            {
                qrActive = false;
                CreateStratagy();
            }
            else
            {
                qrActive = true;
                if (currentStratagy != null)
                {
                    Destroy(currentStratagy);
                }
            }
        }

        public void CreateStratagy()
        {
            if (PlatformUtils.IsRunningHeadless)
            {
                return;
            }
            // Destroys the old instance before the QR check, so a call while QR tracking is active
            // removes the instance without replacing it.
            if (currentStratagy != null)
            {
                Destroy(currentStratagy);
            }

            if (qrActive)
            {
                return;
            }
            int stratagyIndex = PickStratagy();

            // Spawned at the world origin with no rotation and no parent.
            currentStratagy = Instantiate(AlignmentStratagies[stratagyIndex], new Vector3(0, 0, 0), Quaternion.identity);
        }

        private int PickStratagy()
        {
            // Always the serialized default index; nothing else feeds the choice.
            return defaultStratagy;
        }
    }
}
