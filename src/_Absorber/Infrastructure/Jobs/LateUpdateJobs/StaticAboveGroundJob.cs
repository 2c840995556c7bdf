/*
 * Places each backing transform at the world point of a stored latitude/longitude/altitude on
 * every late update, then adjusts its height using camera height data. The job only reads the
 * locations, so an entry keeps its geographic spot until it is updated. Each frame only the
 * resulting world position is recomputed. Map data, camera data and the world Y midpoint are
 * gathered on the main thread in BuildJob and copied into the job.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using JobIt.Runtime.Abstract;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Jobs;
using _Absorber.Infrastructure.Maps.ActiveMap;
using ActiveMap = _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Core.Maps.Jobs;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using System;

namespace _Absorber.Infrastructure.Jobs.LateUpdateJobs
{
    [AbsLog]
    public class StaticAboveGroundJob : LateUpdateToLateUpdateJob<StaticPositioningJobElement>
    {
        /// <summary>
        /// Runs parallel to _locations: transform i is placed from location i.
        /// </summary>
        private TransformAccessArray _backingTransform;
        private NativeList<Microsoft.Geospatial.LatLonAlt> _locations;
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<StaticAboveGroundJob>());
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<StaticAboveGroundJob>());
            }
        }

        protected override int JobPriority => -101; //Make sure this job runs first, to prioritize this over all else
        /// <summary>
        /// Runs whenever the active map is not marked invalid.
        /// </summary>
        public override bool CanRunJob => !ActiveMap.ActiveMap.IsInvalid;

        /// <summary>
        /// Create all the native containers needed for the job
        /// </summary>
        protected override void BuildNativeContainers()
        {
            _locations = new NativeList<Microsoft.Geospatial.LatLonAlt>(Allocator.Persistent);
            _backingTransform = new TransformAccessArray(1000);
        }

        /// <summary>
        /// Main scheduling for the job
        /// </summary>
        /// <param name="dependency"></param>
        /// <returns></returns>
        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            return BuildJob().Schedule(_backingTransform, dependency);
        }

        protected override void DisposeLogic()
        {
            if (_backingTransform.isCreated)
            {
                _backingTransform.Dispose();
            }

            if (_locations.IsCreated)
            {
                _locations.Dispose();
            }
        }

        private PositioningJob BuildJob()
        {
            var job = new PositioningJob();
            // With no current map, the map and camera fields are left unset and the job is
            // returned as created.
            if (ActiveMap.ActiveMap.Current == null)
            {
                return job;
            }

            job.MapData = ActiveMap.ActiveMap.GetMapJobData();
            job.CamData = ScriptableObjectSingleton<CamHeightData>.Instance.GetJobData();
            job.Locations = _locations.AsArray();
            // The midpoint is computed once here, so every parallel Execute uses the same height
            // without calling back into the camera data.
            job.WorldYMidpoint = job.CamData.GetMidpointInWorldY().y;
            return job;
        }

        [BurstCompile(CompileSynchronously = true, OptimizeFor = OptimizeFor.Performance)]
        private struct PositioningJob : IJobParallelForTransform
        {
            [ReadOnly] public NativeArray<Microsoft.Geospatial.LatLonAlt> Locations;
            public float WorldYMidpoint;
            [ReadOnly] public MapJobStruct MapData;
            [ReadOnly] public CamHeightStruct CamData;

            public void Execute(int index, TransformAccess transformAccess)
            {
                if (!transformAccess.isValid)
                {
                    return;
                }

                var worldPos = MapData.TransformLatLonAltToWorldPoint(Locations[index]);

                // A position outside the camera box is flattened to the midpoint height. A
                // position inside the box but below ground is converted with WorldPosToAltPos. A
                // position inside and above ground is kept as computed.
                if (!CamData.IsPositionInBox(worldPos))
                {
                    worldPos.y = WorldYMidpoint;
                }
                else if (!CamData.IsAboveGround(worldPos))
                {
                    worldPos = CamData.WorldPosToAltPos(worldPos);
                }

                transformAccess.position = worldPos;
            }
        }

        protected override void AddJobData(StaticPositioningJobElement j)
        {
            // The transform and its location are appended together, so their indices stay paired.
            _backingTransform.Add(j.Backing);
            _locations.Add(ref j.Location);
        }

        protected override void RemoveJobDataAndSwapBack(int index)
        {
            _backingTransform.RemoveAtSwapBack(index);
            _locations.RemoveAtSwapBack(index);
        }

        protected override void UpdateJobData(int index, StaticPositioningJobElement data)
        {
            // Appending and then swap-back removing the index moves the new entry into that index
            // in both arrays. Example: entries [a, b, c] updated at index 0 with n become [a, b,
            // c, n], then [n, b, c].
            AddJobData(data);
            RemoveJobDataAndSwapBack(index);
        }

        protected override StaticPositioningJobElement ReadJobDataAtIndex(int index)
        {
            var data = new StaticPositioningJobElement
            {
                Backing = _backingTransform[index],
                Location = _locations[index],
            };

            return data;
        }
    }
}
