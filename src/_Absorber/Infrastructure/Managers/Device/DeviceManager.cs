using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using Microsoft.Extensions.Logging;
using Unity.Netcode;
using UnityEngine;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Infrastructure.Devices.Abstract;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Managers;
using Unity.Collections.LowLevel.Unsafe;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Managers.Scene;
using _Absorber.Core.Managers.ServerConnection;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.DataModels;
using _Absorber.Infrastructure.Managers.MapLocatables.Devices.Unity;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Blueprint;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network;
using _Absorber.Infrastructure.Managers.Scenes;
using _Absorber.Core.Managers.Session;
using Absorber.Protocol;
using Google.Protobuf;
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using UnityEngine.Serialization;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using EventType = _Absorber.Core.Events.EventType;
using AbsorberMessage = _Absorber.Core.Managers.ServerConnection.IServerConnection.AbsorberMessage;
using AbsorberResponce = _Absorber.Core.Managers.ServerConnection.IServerConnection.AbsorberResponce;

#if UNITY_EDITOR
using UnityEditor;
#endif

namespace _Absorber.Infrastructure.Managers.Device
{
    [RequireComponent(typeof(MapLocatableFactory))]
    [AbsLog("")]
    public class DeviceManager : AbsorberManager<DeviceManager>, ISessionComponent
    {
        #region LogFilter

        private readonly HashSet<Identification>                        _builtDevices = new();
        private readonly Dictionary<string, (AbsorberMessage, IMessage)> _devicesAwaitingBuild = new();

        private readonly HashSet<string> _devicesInBuildQueue = new();

        private readonly Dictionary<string, Identification> _idToIdMessageMap = new();

        //ItemId, DeviceInstancePair
        public readonly Dictionary<string, UnityDevice> DevicesInScene = new();

        //ItemId, DeviceData
        public readonly Dictionary<string, UnityDeviceData> DeviceData = new();
        private readonly Dictionary<long, UnityDevice> _guidToDevice = new();

        

        private bool _isActive = true;
        private readonly ConcurrentQueue<(AbsorberMessage, IMessage)> _messageQueue = new ConcurrentQueue<(AbsorberMessage, IMessage)>();

        

        private ConcurrentQueue<(AbsorberMessage, IMessage)> _deviceCreationQueue =
            new ConcurrentQueue<(AbsorberMessage, IMessage)>();

        private ConcurrentQueue<(AbsorberMessage, IMessage)> _devicePriorityMessageQueue =
            new ConcurrentQueue<(AbsorberMessage, IMessage)>();

        private readonly Stopwatch _timer = new Stopwatch();
        private const    long      MaxMSPerFrame   = 100;
        private const    int       MaxDevicesPerFrame              = 3;
        private const    int       MessagesToBuildRatio = 2;
        private long              _overTime;
        public bool IsSceneLoaded { get; set; }
        [OdinSerialize] [ReadOnly] public IDeviceDataModel DeviceDataModel;

        [FormerlySerializedAs("_deviceFactory")] [SerializeField] [ReadOnly]
        private MapLocatableFactory deviceFactory;

        public MapLocatableFactory DeviceFactory
        {
            get => deviceFactory;
            private set => deviceFactory = value;
        }

        public Action<UnityDevice> OnDeviceAdded;
        public Action<UnityDevice> OnDeviceRemoved;

        public override void Awake()
        {
            base.Awake();
            if (DeviceDataModel == null)
            {
                DeviceDataModel = Resources.Load<DeviceDataModel>("DeviceSensorIdPrefabData");
            }

            if (DeviceDataModel == null)
            {
                Logger.Error(this, "Failed to load DeviceSensorID from Resources!");
            }

            if (deviceFactory == null)
            {
                deviceFactory = GetComponent<MapLocatableFactory>();
            }

            ConnectionUnityWrapper.Instance.OnMessageRecieved += MessageReceivedHandler;
            ConnectionUnityWrapper.Instance.OnResponseRecieved += ResponseReceivedHandler;
        }

        public void OnDestroy()
        {
            StopAllCoroutines();

            //clear out devices
            foreach (var deviceId in DevicesInScene.Keys)
            {
                Destroy(DevicesInScene[deviceId]);
            }

            DevicesInScene.Clear();

            foreach (var deviceId in DeviceData.Keys)
            {
                DeviceData[deviceId].Dispose();
            }
            
            DeviceData.Clear();

            _messageQueue.Clear();
            ConnectionUnityWrapper.Instance.OnMessageRecieved -= MessageReceivedHandler;
            ConnectionUnityWrapper.Instance.OnResponseRecieved -= ResponseReceivedHandler;
        }

        public void Update()
        {
            if (!IsSceneLoaded)
            {
                IsSceneLoaded = SceneTransitionManager.Instance.IsSceneReady();
                return;
            }

            if (_overTime >= MaxMSPerFrame) _overTime -= MaxMSPerFrame;
            else _overTime = 0;
            _timer.Start();
            //do priority
            while (_devicePriorityMessageQueue.Count > 0)
            {
                if (_devicePriorityMessageQueue.TryDequeue(out (AbsorberMessage device, IMessage message) val))
                {
                    DigestMessage(val.device, val.message);
                }
            }

            //do normal messages 
            while (_messageQueue.Count > 0)
            {
                if (_timer.ElapsedMilliseconds > MaxMSPerFrame)
                {
                    _overTime = _timer.ElapsedMilliseconds - MaxMSPerFrame;
                    Logger.Debug(this,
                        $"Breaking early from overtime ({_overTime} ms) on message handling! This may lead to starvation!");
                    _messageQueue.Clear();
                    break;
                }

                if (_messageQueue.TryDequeue(out (AbsorberMessage device, IMessage message) val))
                {
                    DigestMessage(val.device, val.message);
                }
            }

            int builtDevices = 0;            

            while (_deviceCreationQueue.Count > 0)
            {
                if (_overTime > 0) break;

                //Check if we can build more
                if (builtDevices >= MaxDevicesPerFrame * MessagesToBuildRatio) break;
                if (_timer.ElapsedMilliseconds > MaxMSPerFrame)
                {
                    _overTime = _timer.ElapsedMilliseconds - MaxMSPerFrame;
                    Logger.Debug(this,
                        $"Breaking early from overtime ({_overTime} ms) (built {builtDevices} devices, {_deviceCreationQueue.Count} remain");                    
                    break;
                }

                if (_deviceCreationQueue.TryDequeue(out (AbsorberMessage device, IMessage message) val))
                {
                    Logger.Trace(this,
                        $"Building deviceCreationQueue message {val.message.GetType()} for device: {val.device.deviceId}");
                    DigestMessage(val.device, val.message); 
                    builtDevices++;
                }
            }

            _timer.Stop();
            _timer.Reset();
        }

        public UnityDevice CreateNewDevice(string deviceId, Identification message)
        {
            if (!SceneState.IsSceneLoaded)
            {
                return null;
            }

            UnityDevice device = SpawnHelper(deviceId, message);


            if (device != null)
            {
                device.DeviceName = message.Name;
                device.DeviceData = DeviceData[deviceId];
                DevicesInScene.Add(deviceId, device);
                _idToIdMessageMap.Add(deviceId, message);

                if (device.TryGetMapLocatableComponent<UniversalNetworkedMapLocatableBridge>(out var bridge))
                {
                    _guidToDevice.Add(bridge.GetGuid, device);
                    OnDeviceAdded?.Invoke(device);
                }

                _builtDevices.Add(message);
                _devicesAwaitingBuild.Remove(deviceId);
                _devicesInBuildQueue.Remove(deviceId);

                MapLocatableNameProperty nameProp = new MapLocatableNameProperty { Name = message.Name };
                device.LocatableProperties.UpdateValueOfProperty(nameProp);
            }

            if (device == null)
            {
                Logger.Error(this, "Failed to create device with id: " + deviceId + "!");
            }

            return device;
        }

        private UnityDevice SpawnHelper(string deviceId, Identification message)
        {
            if (DeviceDataModel == null || MonoBehaviourSingleton<DeviceManager>.Instance.DeviceFactory == null)
            {
                return null;
            }

            DeviceFactoryBlueprint unityBlueprint = DeviceDataModel.GetBlueprintFromIdentification(message);

            if (unityBlueprint == null)
            {
                return null;
            }

            GameObject device =
                MonoBehaviourSingleton<DeviceManager>.Instance.DeviceFactory.BuildLocatable(unityBlueprint, deviceId).gameObject;
            if (device == null)
            {
                return null;
            }

            return device.GetComponentInChildren<UnityDevice>();
        }

        private UnityDeviceData CreateNewDeviceData(AbsorberMessage device, Identification idMessage)
        {
            UnityDeviceData data = new UnityDeviceData(device.deviceId, idMessage.Model);            
            data.IpEndpoint = device.metadata["endpoint"] as IPEndPoint;
            DeviceData[device.deviceId] = data;
            return data;
        }

        public UnityDeviceData CreateNewDeviceData(string deviceId, string modelName)
        {
            UnityDeviceData data = new UnityDeviceData(deviceId, modelName);
            data.IpEndpoint = null;
            DeviceData[deviceId] = data;
            return data;
        }

        public UnityDeviceData GetDeviceDataById(string deviceId)
        {
            return DeviceData.TryGetValue(deviceId, out UnityDeviceData returnVal) ? returnVal : null;
        }

        public UnityDevice GetDeviceById(string deviceId)
        {
            return DevicesInScene.TryGetValue(deviceId, out UnityDevice returnVal) ? returnVal : null;
        }
        
        /// <summary>
        /// Find the device in the device manager with the specified guid. This operation does an O(1) lookup.
        /// Use this function instead of the find functions in the GameObject class.
        /// </summary>
        /// <param name="guid">GUID in synced format.</param>
        /// <returns>The device, or null if the device was not found.</returns>
        public UnityDevice GetDeviceByInstanceGuid(long guid)
        {
            if (_guidToDevice.TryGetValue(guid, out var returnVal))
            {
                return returnVal;
            }
            
            return null;
        }

        public void UpdateDeviceLocation(string deviceId, Location loc)
        {
            UnityDevice device = GetDeviceById(deviceId);
            if (device != null)
            {
                device.UpdateLocationOnMap(loc, true);
            }
        }

        public bool RemoveDeviceById(string deviceId)
        {
            if(!AbsorberNetworkSingleton<AbsorberNetworkManager>.Instance.IsServerHost)
            {
                return false; 
            }

            UnityDevice device = DevicesInScene.TryGetValue(deviceId, out UnityDevice returnVal) ? returnVal : null;
            UnityDeviceData data =
                DeviceData.TryGetValue(deviceId, out UnityDeviceData returnData) ? returnData : null;
            if (_idToIdMessageMap.ContainsKey(deviceId))
            {
                if (_builtDevices.Contains(_idToIdMessageMap[deviceId]))
                {
                    _builtDevices.Remove(_idToIdMessageMap[deviceId]);
                }

                _idToIdMessageMap.Remove(deviceId);
            }

            _devicesAwaitingBuild.Remove(deviceId);

            if (device == null || data == null)
            {
                return false;
            }

            var removed = DeviceData.Remove(deviceId);
            DevicesInScene.Remove(deviceId);
            
            //If this is networked then we need to despawn it
            if (device.TryGetMapLocatableComponent<UniversalNetworkedMapLocatableBridge>(out var bridge))
            {
                device.EventHandler.InvokeEvent(EventType.MAP_LOCATABLE_REMOVED, new AbsorberEventData()
                {
                    Data = device,
                    Type = EventType.MAP_LOCATABLE_REMOVED
                });
                _guidToDevice.Remove(bridge.GetGuid);
                OnDeviceRemoved?.Invoke(device);
                bridge.NetworkObject.Despawn();
            }
            else
            {
                //In the case of non networked, we can simply destroy
                device.EventHandler.InvokeEvent(EventType.MAP_LOCATABLE_DESTROYED, new AbsorberEventData()
                {
                    Data = device,
                    Type = EventType.MAP_LOCATABLE_DESTROYED
                });
                Destroy(device.gameObject);    
            }
            data.Dispose();

            var cQueue = _deviceCreationQueue.Where(x => x.Item1.deviceId != deviceId).ToList();
            if (_deviceCreationQueue.Count != cQueue.Count)
            {
                _deviceCreationQueue = new ConcurrentQueue<(AbsorberMessage, IMessage)>(cQueue);
            }

            var cpQueue = _devicePriorityMessageQueue.Where(x => x.Item1.deviceId != deviceId).ToList();
            if (_devicePriorityMessageQueue.Count != cpQueue.Count)
            {
                _devicePriorityMessageQueue = new ConcurrentQueue<(AbsorberMessage, IMessage)>(cpQueue);
            }

            return removed;
        }

        public void ClearAllDevicesInScene()
        {
            foreach (UnityDevice device in DevicesInScene.Values)
            {
                if (device)
                {
                    if (device.TryGetComponent<NetworkObject>(out var netObj))
                    {
                         netObj.Despawn();
                    }
                    else
                    {
                         Destroy(device.gameObject);
                    }                    
                }
            }

            DevicesInScene.Clear();
            _builtDevices.Clear();
            _devicesAwaitingBuild.Clear();
        }

        public void LockCameraOnDevice(string deviceId)
        {
            DevicesInScene.TryGetValue(deviceId, out UnityDevice device);
        }

        /// <summary>
        /// This method listens to all messages recieved. It is called by the OnMessageRecieved event of the ConnectionUnityWrapper class but can be called by any methods that wish to
        /// handle server messages
        /// </summary>
        /// <param name="message"></param>
        public void MessageReceivedHandler(AbsorberMessage absorberMessage, IMessage message)
        {
            if (!_isActive || DeviceDataModel?.IsReady == false)
            {
                return;
            }

            if (message is Identification id)
            {
                //If we haven't built the device, we queue this up for building
                if (!_builtDevices.Contains(id) && !_devicesAwaitingBuild.ContainsKey(absorberMessage.deviceId))
                {
                    _devicesAwaitingBuild.Add(absorberMessage.deviceId, (absorberMessage, id));
                    return;
                }

                //If we've already built the device, we should create a data packet for it
                if (_builtDevices.Contains(id))
                {
                    _devicePriorityMessageQueue.Enqueue((absorberMessage, id));
                    return;
                }
            }
            else if (message is RemoveEntity re)
            {
                _devicePriorityMessageQueue.Enqueue((absorberMessage, re));
            }
            else if (message is Position pos)
            {
                //If we haven't built the device, we queue this up for building
                if (!_devicesInBuildQueue.Contains(absorberMessage.deviceId)
                    && _devicesAwaitingBuild.TryGetValue(absorberMessage.deviceId, out var awaitingBuilt))
                {
                    _devicesInBuildQueue.Add(absorberMessage.deviceId);
                    _deviceCreationQueue.Enqueue(awaitingBuilt);
                    _deviceCreationQueue.Enqueue((absorberMessage, pos));
                    return;
                }

                _messageQueue.Enqueue((absorberMessage, pos));
            }
            else
            {
                _messageQueue.Enqueue((absorberMessage, message));
            }
        }

        public void ClientRegisterDevice(UnityDevice device)
        {
            _guidToDevice[device.InstanceGuid] = device;
            OnDeviceAdded?.Invoke(device);
        }

        public void ClientWithdrawDevice(UnityDevice device)
        {
            _guidToDevice.Remove(device.InstanceGuid);
            OnDeviceRemoved?.Invoke(device);
        }

        private void ResponseReceivedHandler(AbsorberResponce response, GenericResponse resp)
        {
            if (!response.metadata.TryGetValue("deviceId", out object raw) || raw is not string deviceId)
            {
                return;
            }

            UnityDeviceData data = GetDeviceDataById(deviceId);
            if (data != null)
            {
                data.ResponseReceiveHandler((RequestRoutes)response.metadata["route"], resp);
            }
        }

        private void DigestMessage(AbsorberMessage device, IMessage message)
        {
            if (message is RemoveEntity)
            {
                RemoveDeviceById(device.deviceId);
                return;
            }

            UnityDeviceData data = GetDeviceDataById(device.deviceId);
            if (data == null && message is not Identification)
            {
                return;
            }

            if (data == null)
            {
                data = CreateNewDeviceData(device, (Identification)message);
            }

            if (!_Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.Current.MapCentered)
            {
                if (message is Position pos)
                {
                    _Absorber.Infrastructure.Maps.ActiveMap.ActiveMap.Current.CenterMap(pos.Latitude, pos.Longitude);                    
                }
            }

            DevicesInScene.TryGetValue(device.deviceId, out UnityDevice unityDevice);
            if (unityDevice == false)
            {
                if (message is Identification ident)
                {
                    CreateNewDevice(device.deviceId, ident);
                }
            }

            data?.MessageReceivedHandler(message);
        }

        public IEnumerable<UnityDevice> GetAllDevices()
        {
            return _guidToDevice.Values;
        }
        
        public void CleanUp()
        {
            _isActive = false;
            _messageQueue.Clear();
            _deviceCreationQueue.Clear();
            _builtDevices.Clear();
            _devicePriorityMessageQueue.Clear();
            _devicesAwaitingBuild.Clear();
            _idToIdMessageMap.Clear();
            ClearAllDevicesInScene();

            IsSceneLoaded = false;
            Destroy(this);
        }

        public void Init()
        {
            _isActive = true;
            DeviceDataModel?.InitDataModel();
        }
        
        private static ILogger Logger => _loggerLazy.Value;
        
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<DeviceManager>());
            }
        }

        private static Lazy<ILogger> _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<DeviceManager>());
        #endregion
    }
}
