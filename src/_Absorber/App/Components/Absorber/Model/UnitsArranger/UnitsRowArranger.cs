/*
 * Fills out a unit row by showing extra copies of a locatable's visual to its left and right,
 * spaced along the render container's local x by the box collider's width. Each copy lives in a
 * wrapper GameObject with a SimpleBoundsChecker and follows the surface through the update job
 * scheduler. It is re-registered on OnPositionSet, withdrawn on teleport and on destroy, and
 * turned to the surface normal by an AlignToNormal that is disposed on kill. The remaining private
 * methods mirror a clone as a server-side object. The server sends spawn, move and despawn
 * requests under a short id; a client forwards its own position events to the server by RPC.
 */
using System;
using _Absorber.Core.Events;
using _Absorber.Core.Events.Absorber;
using _Absorber.Core.Extensions.Logging;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Network.MapLocatable;
using _Absorber.Core.Network.Primatives;
using _Absorber.Core.ObjectPool.Abstract;
using _Absorber.Core.Testing;
using _Absorber.Infrastructure.Extensions.BindableDestroy;
using _Absorber.Infrastructure.Jobs.LateUpdateJobs;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Utility;
using _Absorber.Infrastructure.Managers.Connection;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.MapLocatables.Request;
using _Absorber.Infrastructure.Managers.MapLocatables.UnitsArranger;
using _Absorber.Infrastructure.Managers.Network.MapLocatable;
using Cysharp.Threading.Tasks;
using JobIt.Runtime.Impl.JobScheduler;

using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables.Factory.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using UnityEngine;
using UnityEngine.AddressableAssets;
using ZLogger;

using EventType = _Absorber.Core.Events.EventType;

namespace _Absorber.App.Components.Absorber.Model.UnitsArranger
{
    [AbsLog]
    public class UnitsRowArranger : IUnitsArranger
    {
        private const float AlignSpeed = 25f;
        /// <summary>
        /// This id is sent with every spawn, move and despawn request.
        /// </summary>
        private const string SCENARIO_ID = "0";

        public bool TryArrangeUnits(MapLocatableFactoryBlueprint blueprint, UniversalMapLocatable mapLocatable)
        {
            // Headless runs report success without creating any copies.
            if (PlatformUtils.IsRunningHeadless) return true;
            
            // Check if we have the required components
            if (!mapLocatable.LocatableProperties.TryGetValueOfProperty<MapLocatableCountProperty>(out var countProperty))
            {
                Logger.ZLogWarning($"{mapLocatable} did not have a count property");
                return false;
            }

            if (countProperty == null)
            {
                return false;
            }
            
            // This counts the copies to add, because the original locatable already shows one
            // unit. A count of 1 gives 0, so arranging fails.
            int? countValue = countProperty.Count - 1;
            
            if (countValue < 1) return false;

            var assetReference = blueprint.ModelData.visual.AssetReference;
            float offset = mapLocatable.RenderModel.BoxCollider.size.x;

            // Worked example: a count of 6 gives countValue 5, so halfCount is 2 and remaining is
            // 3. That puts 2 copies on the +offset side and 3 on the −offset side.
            int halfCount = (countValue / 2).GetValueOrDefault();
            int remaining = (countValue - halfCount).GetValueOrDefault();
            
            // For a single copy, the integer division would put it on the −offset side (halfCount
            // 0, remaining 1). This override moves it to the +offset side instead.
            if (countValue == 1)
            {
                halfCount = 1;
                remaining = 0;
            }

            // Generate right side clones
            GenerateClones(mapLocatable, assetReference, halfCount, offset, AlignSpeed).Forget();
            // Generate left side clones
            GenerateClones(mapLocatable, assetReference, remaining, -offset, AlignSpeed).Forget();
            return true;
        }

        private async UniTask GenerateClones(
            UniversalMapLocatable mapLocatable, 
            AssetReference visualReference,
            int amount,
            float offset,
            float speed)
        {
            // Creation waits 10 frames before any copy is built.
            await UniTask.DelayFrame(10);
            
            for(int i = 1; i <= amount; i++)
            {
                // The root position is expressed in render container space. Copy i is then shifted
                // by offset × i along x, with z set to 0. For example, an offset of 2 puts copy 3
                // at x + 6.
                var position = mapLocatable.RenderContainer.transform.InverseTransformPoint(mapLocatable.transform.position);
                position.x += offset * i;
                position.z = 0;
                
                var wrapper = new GameObject(mapLocatable.name + $" {i}");
                wrapper.transform.SetParent(mapLocatable.RenderContainer.transform);
                wrapper.transform.localPosition = position;
                wrapper.transform.localScale = Vector3.one;
                wrapper.gameObject.AddComponent<SimpleBoundsChecker>();
                
                var jobData = new SurfaceFollowJobElement { target = wrapper.transform };
                UpdateJobScheduler.Register<SimpleSurfaceFollowJob, SurfaceFollowJobElement>
                    (wrapper.transform, jobData);
                
                // After a teleport withdraws the copy from the surface-follow job, the next
                // OnPositionSet registers it again.
                mapLocatable.EventHandler.SubscribeToEvent(EventType.OnPositionSet, (_) =>
                {
                    UpdateJobScheduler.Register<SimpleSurfaceFollowJob, SurfaceFollowJobElement>(wrapper.transform, jobData);
                });
                mapLocatable.EventHandler.SubscribeToEvent(EventType.OnTeleport, (_) =>
                {
                    UpdateJobScheduler.Withdraw<SimpleSurfaceFollowJob, SurfaceFollowJobElement>(wrapper.transform);
                });
                
                // When the wrapper is destroyed, it is withdrawn from the scheduler.
                wrapper.transform.BindToSelfDestroy(() => UpdateJobScheduler.Withdraw<SimpleSurfaceFollowJob, SurfaceFollowJobElement>(wrapper.transform));

                var visual = visualReference.InstantiateAsync(wrapper.transform);
                // Each iteration waits for its visual to load, so copies appear one at a time.
                await visual;
                visual.Result.transform.localScale = Vector3.one;
                visual.Result.transform.localPosition = Vector3.zero;
                var follow = new Alignment.AlignToNormal(mapLocatable, speed, visual.Result.transform, wrapper.transform);
                
                // Each copy's alignment is disposed when the original locatable is killed.
                mapLocatable.OnKill += (_) => follow.Dispose();
            }
        }

        private void InitializeSimulationComponent(UniversalMapLocatable originalMapLocatable, Transform clone)
        {
           // On the server, the short id and map coordinates computed here are captured by the
           // move and kill handlers.
           if(Unity.Netcode.NetworkManager.Singleton.IsServer)
            {
                var mapCoords = MonoBehaviourSingleton<LocationMapService>.Instance.WorldToMapLocation(clone.position);
                
                // The id is the first five characters of a new GUID string.
                string guidId = Guid.NewGuid().ToString().Substring(0,5);
                
                CreateObject(originalMapLocatable, guidId, mapCoords, clone);
                
                originalMapLocatable.EventHandler.SubscribeToEvent(EventType.OnPositionSet, (_) => MoveObject(mapCoords, guidId, clone));
                originalMapLocatable.EventHandler.SubscribeToEvent(EventType.Kill, (_) => DestroySimulationObject(guidId));
            }
            else
            {
                if (originalMapLocatable.TryGetComponent(out MapLocatableNetworkEvent networkEvent))
                {
                    originalMapLocatable.EventHandler.SubscribeToEvent(EventType.OnPositionSet, (e) =>
                    {
                        // Events that arrived from the network are skipped, so they are not sent
                        // back to the server.
                        if(e.IsNetworkEvent) return;
                        
                        networkEvent.InvokeEvent_ServerRPC(EventType.OnPositionSet);
                    });
                }
            }
        }

        private void CreateObject(UniversalMapLocatable mapLocatable,
            string guidId,
            Location location,
            Transform clone)
        {
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendSpawnObjectRequest(
                location,
                GetHeading(clone),
                mapLocatable.baseBlueprint.name,
                SCENARIO_ID,
                guidId);
        }

        private void MoveObject(Location location, string guidId, Transform clone)
        {
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendMoveObjectRequest(
                guidId,
                location,
                GetHeading(clone),
                SCENARIO_ID);
        }

        private void DestroySimulationObject(string guidId)
        {
            MonoBehaviourSingleton<ConnectionUnityWrapper>.Instance.SendDespawnObjectRequest(SCENARIO_ID, guidId);
        }
        
        /// <summary>
        /// This returns the signed angle around world up from the clone's forward to the active
        /// map's forward, mapped into [0, 360). For example, −90 becomes 270.
        /// </summary>
        private float GetHeading(Transform clone)
        {
           var cloneForward = clone.forward;
           var fwd = ActiveMap.Current.transform.forward;
           float angle = Vector3.SignedAngle(cloneForward, fwd, Vector3.up);
           if (angle < 0) angle += 360;
           return angle;
        }
        
        #region Logger
        private static Lazy<Microsoft.Extensions.Logging.ILogger> _loggerLazy = new(() => ZLog.GetLogger<UnitsRowArranger>());
        private static Microsoft.Extensions.Logging.ILogger Logger
        {
            get => _loggerLazy.Value;        
        }

        /// <summary>
        /// As in the other loggers, a logger that was already built is replaced at subsystem
        /// registration.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(() => ZLog.GetLogger<UnitsRowArranger>());
            }
        }
        #endregion
    }
}
