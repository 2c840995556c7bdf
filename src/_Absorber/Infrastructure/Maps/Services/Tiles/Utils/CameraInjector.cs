/*
 * Exposes the serialized map camera as a static property and relays Cesium camera add and remove
 * signals to static callbacks. Awake sets the camera at once, but it subscribes to the signals
 * only after the active map reports that it is fully loaded.
 */
using System;
using _Absorber.Infrastructure.Maps.ActiveMap;
using Cysharp.Threading.Tasks;
using static Doozy.Runtime.Signals.StreamId;
using Plugins.Doozy.Runtime.SignalUtility;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Services.Tiles.Utils
{
    public class CameraInjector : MonoBehaviour
    {
        [field: SerializeField]
        private Camera targetCamera;

        /// <summary>
        /// The <see cref="Camera"/> used for the current map rendering.
        /// </summary>
        public static Camera TilesetCamera { get; private set; }

        private SignalProcessor<Cesium, Camera> _addedProcessor;
        private SignalProcessor<Cesium, Camera> _removedProcessor;

        /// <summary>
        /// Invoked whenever a cesium camera is added.
        /// </summary>
        public static Action<Camera> OnCameraAdded;

        /// <summary>
        /// Invoked whenever a cesium camera is removed.
        /// </summary>
        public static Action<Camera> OnCameraRemoved;

        public async void Awake()
        {
            TilesetCamera = targetCamera;

            // Awake is async void, so Unity does not wait at this point. TilesetCamera is already
            // set, and the signal processors stay null until the map has loaded.
            await UniTask.WaitUntil(() => ActiveMap.ActiveMap.Current.IsMapFullyLoaded);

            _addedProcessor = new SignalProcessor<Cesium, Camera>(Cesium.AddedCamera);
            _removedProcessor = new SignalProcessor<Cesium, Camera>(Cesium.RemovedCamera);

            _addedProcessor.DataReceived += OnAdd;
            _removedProcessor.DataReceived += OnRemove;
        }

        private static void OnRemove(Camera obj)
        {
            OnCameraRemoved?.Invoke(obj);
        }

        private static void OnAdd(Camera obj)
        {
            OnCameraAdded?.Invoke(obj);
        }

        public void OnDestroy()
        {
            // Clearing the static callbacks drops every subscriber, including ones added by other
            // objects, when this component is destroyed.
            OnCameraAdded = null;
            OnCameraRemoved = null;
        }
    }
}
