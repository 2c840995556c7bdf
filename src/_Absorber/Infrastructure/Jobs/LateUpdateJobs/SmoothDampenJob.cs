/*
 * Makes each mover transform follow its setter transform plus an offset, once per late update.
 * Scheduling first copies every setter's world position into _setterPos in parallel. A dependent
 * job then either eases each mover with SmoothDamp or snaps it into place. The per-entry lists and
 * both transform arrays run in parallel, so index i of each belongs to the same entry; every add,
 * update and removal must change all of them the same way. Each mover's position is kept as a
 * latitude/longitude/altitude and turned back into a world point through the map data.
 */
using _Absorber.Core.Jobs.Structs;
using _Absorber.Core.Services.Camera;
using JobIt.Runtime.Abstract;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Jobs;
using System;
using _Absorber.Core.Maps.Jobs;
using _Absorber.Infrastructure.Maps.ActiveMap;
using ActiveMap = _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Extensions;
using _Absorber.Core.Extensions.Logging;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;

namespace _Absorber.Infrastructure.Jobs.LateUpdateJobs
{
    [AbsLog]
    public class SmoothDampenJob : LateUpdateToLateUpdateJob<SmoothDampenJobElement>
    {
        /// <summary>
        /// Movers are the transforms MatchPosition writes. Setters are the transforms they follow,
        /// which only LoadPos reads.
        /// </summary>
        private TransformAccessArray _movers;
        private TransformAccessArray _setters;
        private NativeList<Vector3> _setterPos;
        private NativeList<Vector3> _offsets;
        private NativeList<bool> _smoothingLogics;
        private NativeList<float> _lerpFactors;
        /// <summary>
        /// SmoothDamp velocity for each entry, carried from frame to frame.
        /// </summary>
        private NativeList<Vector3> _lerpVectors;
        /// <summary>
        /// Each mover's last written position in geographic coordinates. The smoothing start point
        /// is rebuilt from it every frame.
        /// </summary>
        private NativeList<Microsoft.Geospatial.LatLonAlt> _locations;
        private static Lazy<ILogger> _loggerLazy = new(() => ZLog.GetLogger<SmoothDampenJob>());
        private static ILogger Logger => _loggerLazy.Value;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new Lazy<ILogger>(() => ZLog.GetLogger<SmoothDampenJob>());
            }
        }

        protected override int JobPriority => 1000; //Make sure this job runs after the Whole LateProcessing, to make sure it always is after the TargetToFollow updates
        /// <summary>
        /// Besides the job not being disposed, the active map must be valid and loaded, since
        /// MatchPosition converts positions through its job data.
        /// </summary>
        public override bool CanRunJob => !IsDisposed && ActiveMap.ActiveMap.IsValidAndLoaded;

        /// <summary>
        /// Create all the native containers needed for the job
        /// </summary>
        protected override void BuildNativeContainers()
        {
            // 1000 is only the initial transform capacity; the native lists grow as entries are
            // added.
            _movers = new TransformAccessArray(1000);
            _setters = new TransformAccessArray(1000);
            _offsets = new NativeList<Vector3>(Allocator.Persistent);
            _lerpVectors = new NativeList<Vector3>(Allocator.Persistent);
            _lerpFactors = new NativeList<float>(Allocator.Persistent);
            _smoothingLogics = new NativeList<bool>(Allocator.Persistent);
            _locations = new NativeList<Microsoft.Geospatial.LatLonAlt>(Allocator.Persistent);
            _setterPos = new NativeList<Vector3>(Allocator.Persistent);
        }

        /// <summary>
        /// Main scheduling for the job
        /// </summary>
        /// <param name="dependency"></param>
        /// <returns></returns>
        protected override JobHandle ScheduleJob(JobHandle dependency = default)
        {
            // LoadPos only reads the setter transforms, so it is scheduled read-only with batches
            // of 32. MatchPosition is chained on its handle, so it never reads _setterPos before
            // LoadPos fills it.
            var loadHandle = new LoadPos
            {
                setterPos = _setterPos.AsArray()
            }.ScheduleReadOnly(_setters, 32, dependency);

            var move = new MatchPosition
            {
                setters = _setterPos.AsArray(),
                smoothingLogics = _smoothingLogics.AsArray(),
                lerpFactors = _lerpFactors.AsArray(),
                lerpVectors = _lerpVectors.AsArray(),
                offsets = _offsets.AsArray(),
                locations = _locations.AsArray(),
                deltaTime = Time.deltaTime,
                mapData = ActiveMap.ActiveMap.GetMapJobData()
            }.Schedule(_movers, loadHandle);

            return move;
        }

        protected override void DisposeLogic()
        {
            if (_movers.isCreated)
            {
                _movers.Dispose();
            }

            if (_setters.isCreated)
            {
                _setters.Dispose();
            }

            if (_setterPos.IsCreated)
            {
                _setterPos.Dispose();
            }

            if (_smoothingLogics.IsCreated)
            {
                _smoothingLogics.Dispose();
            }

            if (_lerpFactors.IsCreated)
            {
                _lerpFactors.Dispose();
            }

            if (_lerpVectors.IsCreated)
            {
                _lerpVectors.Dispose();
            }

            if (_offsets.IsCreated)
            {
                _offsets.Dispose();
            }

            if (_locations.IsCreated)
            {
                _locations.Dispose();
            }
        }

        protected override void AddJobData(SmoothDampenJobElement jobData)
        {
            _offsets.Add(ref jobData.offset);
            _smoothingLogics.Add(ref jobData.smoothing);
            _lerpFactors.Add(ref jobData.lerpFactor);

            Microsoft.Geospatial.LatLonAlt lla;
            Vector3 worldVector;

            // Velocity starts at zero, so the first smoothed step carries no motion.
            worldVector = Vector3.zero;
            _lerpVectors.Add(ref worldVector);
            worldVector = jobData.setter.position;
            _setterPos.Add(ref worldVector);

            // If the conversion throws, the location stays default until UpdateJobData or
            // MatchPosition overwrites it.
            lla = default;
            try
            {
                lla = ActiveMap.ActiveMap.Renderer.TransformWorldPointToLatLonAlt(jobData.setter.position);
            }
            catch
            {
                Logger.Debug(this, $"Setter is in an invalid location: {jobData.setter.position}"); //Debug is fine as this is expected because we might start before the map has loaded yet.
            }
            _locations.Add(ref lla);

            _movers.Add(jobData.mover);
            _setters.Add(jobData.setter);
        }

        protected override void RemoveJobDataAndSwapBack(int index)
        {
            // Swap-back removal on every list moves the last entry into index, so all lists stay
            // aligned. Skipping any one list would pair movers with another entry's data.
            _offsets.RemoveAtSwapBack(index);
            _smoothingLogics.RemoveAtSwapBack(index);
            _lerpFactors.RemoveAtSwapBack(index);
            _lerpVectors.RemoveAtSwapBack(index);
            _locations.RemoveAtSwapBack(index);
            _setterPos.RemoveAtSwapBack(index);
            _movers.RemoveAtSwapBack(index);
            _setters.RemoveAtSwapBack(index);
        }

        protected override void UpdateJobData(int index, SmoothDampenJobElement jobData)
        {
            _offsets[index] = jobData.offset;
            _smoothingLogics[index] = jobData.smoothing;
            _lerpFactors[index] = jobData.lerpFactor;
            // An update discards the carried velocity, so smoothing restarts from rest.
            _lerpVectors[index] = Vector3.zero;
            _setterPos[index] = jobData.setter.position;

            Microsoft.Geospatial.LatLonAlt lla;
            lla = default;
            try
            {
                lla = ActiveMap.ActiveMap.Renderer.TransformWorldPointToLatLonAlt(jobData.setter.position);
            }
            catch
            {
                Logger.Debug(this, $"Setter is in an invalid location: {jobData.setter.position}"); //Debug is fine as this is expected because we might start before the map has loaded yet.
            }
            _locations[index] = lla;

            // A transform at an index is replaced by appending it and then swap-back removing the
            // index, which moves the appended transform into place. Example: [a, b, c] updated at
            // index 1 with n becomes [a, b, c, n], then [a, n, c].
            _movers.Add(jobData.mover);
            _setters.Add(jobData.setter);

            _movers.RemoveAtSwapBack(index);
            _setters.RemoveAtSwapBack(index);
        }

        protected override SmoothDampenJobElement ReadJobDataAtIndex(int index)
        {
            // Only the caller-supplied fields are read back. Velocity, setter position and
            // location are derived state and are not part of the element.
            return new SmoothDampenJobElement
            {
                lerpFactor = _lerpFactors[index],
                mover = _movers[index],
                setter = _setters[index],
                offset = _offsets[index],
                smoothing = _smoothingLogics[index]
            };
        }

        [BurstCompile(CompileSynchronously = true, OptimizeFor = OptimizeFor.Performance)]
        private struct LoadPos : IJobParallelForTransform
        {
            [WriteOnly] public NativeArray<Vector3> setterPos;

            public void Execute(int index, TransformAccess transform)
            {
                // An invalid setter keeps the position stored in its slot by an earlier frame or
                // by add/update.
                if (!transform.isValid)
                {
                    return;
                }

                setterPos[index] = transform.position;
            }
        }

        [BurstCompile(CompileSynchronously = true, OptimizeFor = OptimizeFor.Performance)]
        private struct MatchPosition : IJobParallelForTransform
        {
            [ReadOnly] public NativeArray<Vector3> setters;
            [ReadOnly] public NativeArray<bool> smoothingLogics;
            [ReadOnly] public NativeArray<Vector3> offsets;
            [ReadOnly] public NativeArray<float> lerpFactors;
            public NativeArray<Vector3> lerpVectors;
            public NativeArray<Microsoft.Geospatial.LatLonAlt> locations;
            [ReadOnly] public float deltaTime;
            [ReadOnly] public MapJobStruct mapData;

            public void Execute(int index, TransformAccess transform)
            {
                if (!transform.isValid)
                {
                    return;
                }

                // Smoothing applies only when it is enabled for the entry and the mover is less
                // than 10 units from its target; otherwise the mover snaps. Example: a mover 12
                // units from setter plus offset jumps straight there, while one 5 units away eases
                // in.
                if (smoothingLogics[index] &&
                    Vector3.Distance(transform.position, setters[index] + offsets[index]) < 10f)
                {
                    var velocity = lerpVectors[index];
                    // The start point is the stored location turned into world space, not the
                    // transform's current position. lerpFactor serves as the smooth time, speed is
                    // capped at 1000 units per second, and the new velocity comes back through
                    // ref.
                    var output = Vector3.SmoothDamp(mapData.TransformLatLonAltToWorldPoint(locations[index]), setters[index] + offsets[index],
                        ref velocity, lerpFactors[index], 1000f, deltaTime);

                    transform.position = output;
                    lerpVectors[index] = velocity;
                    locations[index] = mapData.TransformWorldPointToLatLonAlt((float3)output);
                }
                else
                {
                    // The snap path doesn't touch lerpVectors, so the entry's last velocity is
                    // kept.
                    transform.position = setters[index] + offsets[index];
                    locations[index] = mapData.TransformWorldPointToLatLonAlt(transform.position);
                }
            }
        }
    }
}
