/*
 * Gives a device a video window that opens and closes each time its MovePublished event fires. The
 * asset adds a DeviceVideoController to the device's UI container and hands it the window prefab.
 * The controller keeps at most one window instance and toggles it. A click on the window raises
 * MovePublished again through the owner's AbsorberEventHandler.
 */
using System;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Universal;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.VideoPlayer;
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;
using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.App.Components.Absorber.Model.Components
{
    [CreateAssetMenu(fileName = "DeviceVideoController", menuName =  "ScriptableObjects/Factory/Components/DeviceVideoController", order = 0)]
    public class DeviceVideoControllerComponent : MapLocatableComponent
    {
        private UniversalDevice device;
        [SerializeField] private VideoPlayerWindow videoPlayerPrefab;
    
        public override void InitComponent(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            // The cast throws if the locatable passed in is not a UniversalDevice.
            device = (UniversalDevice)mapLocatable;
            DeviceVideoController deviceVideoController = device.UIContainer.AddComponent<DeviceVideoController>();
            deviceVideoController.Init(device, videoPlayerPrefab);
        }

        public class DeviceVideoController : MonoBehaviour
        {
            private VideoPlayerWindow videoPlayerWindow;
            private UniversalDevice owner;
            private VideoPlayerWindow videoPlayerPrefab;

            /// <summary>
            /// Must run before any MovePublished event, since ToggleVideo instantiates from the
            /// prefab stored here.
            /// </summary>
            public void Init(UniversalDevice device, VideoPlayerWindow prefab)
            {
                owner = device;
                owner.EventHandler.SubscribeToEvent(EventType.MovePublished, ToggleVideo);
                videoPlayerPrefab = prefab;
            }

            private void OnDestroy()
            {
                Destroy(videoPlayerWindow);
                owner.EventHandler.UnsubscribeToEvent(EventType.MovePublished, ToggleVideo);
            }

            private void ToggleVideo(AbsorberEventData data)
            {
                // Unity's null check also treats a destroyed window as null, so after
                // DestroyVideoPlayerWindow the next event builds a fresh one.
                if (videoPlayerWindow == null)
                {
                    InstantiateVideoPlayerWindow();
                }
                else
                {
                    DestroyVideoPlayerWindow();
                }
            }
            
            private void InstantiateVideoPlayerWindow()
            {
                 
                videoPlayerWindow =  Instantiate(videoPlayerPrefab, transform);
                // The window is parented under this controller, given the device id ahead of its
                // Init call, and then switched into head lock.
                videoPlayerWindow.DeviceId = owner.DeviceId;
                videoPlayerWindow.Init();
                videoPlayerWindow.ToggleHeadLock();
                videoPlayerWindow.GetComponentInChildren<Microsoft.MixedReality.Toolkit.UI.Interactable>().OnClick.AddListener(() =>
                {
                    // The click sends MovePublished with null data; ToggleVideo ignores the
                    // payload, so a delivered click takes the open-window branch and destroys it.
                    owner.GetComponent<AbsorberEventHandler>().InvokeEvent(EventType.MovePublished, null);
                });
            }

            private void DestroyVideoPlayerWindow()
            {
                // The whole window GameObject is destroyed; the field reads as null to Unity once
                // destruction completes.
                Destroy(videoPlayerWindow.gameObject);
            }
        }
    }
}
