/*
 * Sets the height of registered transforms from a height buffer held by CamHeightData, using a
 * Burst-compiled parallel transform job. Register and Unregister keep a managed list and a
 * TransformAccessArray in the same order. An async loop turns _runJob on and off every 250 ms, so
 * Update schedules jobs only in alternating quarter-second windows. Each scheduled job gets its
 * own TempJob copy of the buffer, freed by a dispose chained after the job. LateUpdate completes
 * the job in the same frame.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using _Absorber.Core.Managers.Absorber;
using _Absorber.Core.Services.Camera;
using _Absorber.Core.Singleton;
using JetBrains.Annotations;
using Unity.Burst;
using Unity.Collections;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Jobs;
using UnityEngine.Rendering;

namespace _Absorber.Infrastructure.Managers.Camera
{
    public class CamHeightPositioningJobManager : AbsorberManager<CamHeightPositioningJobManager>
    {
        /// <summary>
        /// Mirrors _nativeTransforms index for index so Unregister can find a transform's slot.
        /// Both swap-back removals must stay paired to keep the orders equal.
        /// </summary>
        private List<Transform> _backingList = new();

        private TransformAccessArray _nativeTransforms;
        private NativeArray<float> _workingCopy;
        private JobHandle _handle;

        private bool _activeAsync;
        private bool _runJob;

        public override void Awake()
        {
            base.Awake();
            _nativeTransforms = new TransformAccessArray(1000);
            _activeAsync = true;
            // Not awaited: the toggle loop runs on its own until play ends or OnDestroy clears
            // _activeAsync.
            HeightJobHandle();
        }

        public void Update()
        {
            if (!_runJob || !CamHeightData.Instance.IsSetup)
                return;

            if (!CamHeightData.Instance.HasRequestData)
                return;

            // The copy is made each frame a job is scheduled. A TempJob allocation must be
            // released within a few frames, which the chained Dispose and LateUpdate's Complete
            // ensure.
            _workingCopy = new NativeArray<float>(CamHeightData.Instance.GetDepthArrPointer(), Allocator.TempJob);

            var job = new HeightJob()
            {
                aspectRatio = CamHeightData.Instance.AspectRatio,
                camSize = CamHeightData.Instance.CameraSize,
                resolution = CamHeightData.Instance.Resolution,
                worldToLocalMatrix = CamHeightData.Instance.WorldToLocalMatrix,
                mapSizeX = CamHeightData.Instance.MapSize[0],
                mapSizeY = CamHeightData.Instance.MapSize[1],
                workingCopy = _workingCopy
            };

            _handle = job.Schedule(_nativeTransforms);
            // Chains the dispose after the job, so the buffer is freed only once all Execute calls
            // are done.
            _handle = _workingCopy.Dispose(_handle);
        }

        public void LateUpdate()
        {
            // Finishes this frame's job before later work reads the transforms. On a default
            // handle, when nothing was scheduled, it returns at once.
            _handle.Complete();
        }

        private async void HeightJobHandle()
        {
            while (Application.isPlaying && _activeAsync)
            {
                _runJob = true;
                await Task.Delay(250);
                _runJob = false;
                await Task.Delay(250);
            }
        }

        public void Register(Transform cloneTransform)
        {
            _backingList.Add(cloneTransform);
            _nativeTransforms.Add(cloneTransform);
        }

        /// <summary>
        /// The transform must have been registered, because its index in the list picks the slot
        /// removed from both collections.
        /// </summary>
        public void Unregister(Transform cloneTransform)
        {
            var index = _backingList.IndexOf(cloneTransform);
            _backingList.RemoveAtSwapBack(index);
            _nativeTransforms.RemoveAtSwapBack(index);
        }

        private void OnDestroy()
        {
            _activeAsync = false;
            _handle.Complete();
            _backingList.Clear();
            if (_nativeTransforms.isCreated)
                _nativeTransforms.Dispose();
            if (_workingCopy.IsCreated)
                _workingCopy.Dispose();
        }

        #region Job

        [BurstCompile(CompileSynchronously = true, OptimizeFor = OptimizeFor.Performance)]
        private struct HeightJob : IJobParallelForTransform
        {
            public Matrix4x4 worldToLocalMatrix;
            public float aspectRatio;
            public float camSize;
            public int resolution;
            public float mapSizeX;
            public float mapSizeY;

            [NativeDisableParallelForRestriction, ReadOnly]
            public NativeArray<float> workingCopy;

            public void Execute(int index, TransformAccess transform)
            {
                // Only transforms inside the camera's view rectangle are moved, that is |x| <
                // aspectRatio * camSize and |y| < camSize in camera space. Others are left as they
                // are.
                var posLocal = worldToLocalMatrix.MultiplyPoint3x4(transform.position);

                if (Mathf.Abs(posLocal.x) >= aspectRatio * camSize ||
                    Mathf.Abs(posLocal.y) >= camSize)
                    return;

                // Maps a local coordinate in -mapSize..mapSize to a cell in 0..resolution. For
                // example, resolution 512, mapSizeX 10 and x = 5 give 512 * 1.5 * 0.5 = 384.
                var indexX = (int)(resolution * ((posLocal.x / mapSizeX) + 1) * 0.5f);
                var indexY = (int)(resolution * ((posLocal.y / mapSizeY) + 1) * 0.5f);

                // The buffer is read row-major, with each row holding resolution values.
                var heightValue = workingCopy[indexX + (indexY * resolution)];

                // Only the world Y is replaced, while X and Z keep their current values.
                transform.position = new Vector3(transform.position.x, heightValue, transform.position.z);
            }
        }

        #endregion
    }
}
