/*
 * Scatters GPU-instanced copies of one prefab around an owner transform and keeps their world
 * matrices following it each frame. All components with the same prefab share static local, world
 * and variation arrays keyed by that prefab. Each component owns one contiguous slice, whose
 * position is recomputed from an ordered list of slice sizes. Setup grows the shared arrays, fills
 * the new slice with random positions, yaws and texture variations, and re-uploads everything to
 * the GPU Instancer manager. Update schedules a Burst job over the slice, and LateUpdate completes
 * it and pushes the slice to the visibility buffer. Cleanup cuts the slice out and re-uploads what
 * remains.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Maps.Region;
using _Absorber.Infrastructure.Maps.Region.Feature.Abstract;
using _Absorber.Infrastructure.Maps.Region.Feature.Impl;
using _Absorber.Core.Utility.MathUtils;
using GPUInstancer;
using Microsoft.Extensions.Logging;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;
using UnityEngine;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;
using _Absorber.Core.Extensions.Logging;
using Unity.Burst;
using ZLogger;

namespace _Absorber.Infrastructure.Managers.MapLocatables.Factory.Components.Mass.Components
{
    /// <summary>
    /// An order of -1000 runs this script's Start and Update ahead of scripts left at the default
    /// order of 0.
    /// </summary>
    [DefaultExecutionOrder(-1000)]
    [AbsLog("")]
    public class GPUIMassComponent : MonoBehaviour 
    {
        #region Fields

        /// <summary>
        /// Number of instances this component adds; zero makes Setup log an error and stop.
        /// </summary>
        public int itemFactor = 100;
        /// <summary>
        /// Variation indices are drawn from 0 up to and including this value.
        /// </summary>
        public int textureVarients = 19;
        public Vector2 boxSize = Vector2.one;
        /// <summary>
        /// Yaw is drawn uniformly between minus and plus this many degrees; zero or less leaves
        /// every instance unrotated.
        /// </summary>
        public float randomFacingRange = 180;
        public GPUInstancerPrefab prefab;
        public GPUInstancerPrefabManager manager;
        /// <summary>
        /// When set, Start initialises from a MapFeatureVisualization on the same GameObject.
        /// </summary>
        [SerializeField] private bool loadOnStart = false;
        private static ILogger Logger => _loggerLazy.Value;
        private static Lazy<ILogger> _loggerLazy = new(()=> ZLog.GetLogger<GPUIMassComponent>());
     

        /// <summary>
        /// Transform whose localToWorldMatrix places the instances; Start falls back to this
        /// GameObject when it is unset.
        /// </summary>
        public GameObject owner;


        #endregion
        #region Properties

        /// <summary>
        /// Key into the shared dictionaries, taken from prefab by the first Setup that passes its
        /// checks.
        /// </summary>
        public GPUInstancerPrefab MapKey { get; private set; }
        #endregion

        /// <summary>
        /// World matrices of every component using this prefab, stored slice after slice in the
        /// order of _sliceSizes.
        /// </summary>
        private static Dictionary<GPUInstancerPrefab, NativeArray<Matrix4x4>> worldMat =
            new Dictionary<GPUInstancerPrefab, NativeArray<Matrix4x4>>();

        /// <summary>
        /// Local matrices in the same layout; each world entry is the owner's matrix times the
        /// local entry at the same index.
        /// </summary>
        private static Dictionary<GPUInstancerPrefab, NativeArray<Matrix4x4>> localMat =
            new Dictionary<GPUInstancerPrefab, NativeArray<Matrix4x4>>();

        /// <summary>
        /// Variation index per instance. It is set to null when the last slice is removed, which
        /// makes the next Setup allocate fresh arrays.
        /// </summary>
        private static Dictionary<GPUInstancerPrefab, int[]> variationArr = new Dictionary<GPUInstancerPrefab, int[]>();
        /// <summary>
        /// Guards the resize and shrink steps, which dispose the shared arrays and replace them.
        /// </summary>
        private static object _lock = new object();
        private bool _isRendering;
        public bool IsRendering
        {
            get => _isRendering;
            set => SetRenderStatus(value);
        }

        /// <summary>
        /// Slice length used by the job and the visibility update, copied from itemFactor at Setup
        /// so later edits to the field don't change it.
        /// </summary>
        private int _cachedItemFactor;

#region GlobalVariables
        private const string textureBufferName = "MainTexIndex";

        private MapRegion _region;
        private bool _isSetup;
        private bool _isInit = false;
        /// <summary>
        /// Both indices are recomputed from _sliceSizes before use, because removing an earlier
        /// slice shifts this one down.
        /// </summary>
        private int _startIndex;
        private int _endIndex;
#endregion
        /// <summary>
        /// Ordered slices for each prefab. A slice starts at the sum of the sizes before it; for
        /// example, slices of 100 and 50 start at 0 and 100.
        /// </summary>
        private static Dictionary<GPUInstancerPrefab, List<GPUISlice>> _sliceSizes =
            new Dictionary<GPUInstancerPrefab, List<GPUISlice>>();

        /// <summary>
        /// Job scheduled in Update; it is completed in LateUpdate and before any shared array is
        /// replaced.
        /// </summary>
        JobHandle handle;

        /// <summary>
        /// Equality compares only the component, so a slice built with any size matches when passed
        /// to List.Remove.
        /// </summary>
        private struct GPUISlice : IEquatable<GPUISlice>
        {
            public GPUIMassComponent component;
            public int sliceSize;

            public bool Equals(GPUISlice other)
            {
                return component.Equals(other.component);
            }
        }

    #region UnityEventFunctions
    /// <summary>
    /// Fills in owner and manager when they are unset, taking the first active manager whose exact
    /// type is GPUInstancerPrefabManager.
    /// </summary>
    public void Start()
        {
            if (owner == null) owner = gameObject;

            if (manager == null)
            {
                List<GPUInstancerManager> managers = GPUInstancerAPI.GetActiveManagers();
                manager = managers.FirstOrDefault(x => x.GetType() == typeof(GPUInstancerPrefabManager)) as GPUInstancerPrefabManager;
            }

            if (loadOnStart)
            {
                InitFromVisualization(GetComponent<MapFeatureVisualization>());
            }
        }

        public void Init()
        {
            Setup();
        }
        public void InitWithRegion(MapRegion region)
        {
            _region = region;
            Setup();
        }

        public void InitFromVisualization(MapFeatureVisualization vis)
        {
            if (vis != null)
            {
                _region = vis.feature as MapRegion;
            }
            Setup();
        }


        private void Setup()
        {
            if (itemFactor == 0)
            {
                Logger.Error(this, "Invalid crowd JSON, crowd with a factor of 0!");
                return;
            }

            if (prefab == null)
            {
                Logger.Error(this, "Attempted to build a GPUIMassComponent with an invalid prefab!");
                return;
            }

            if (_isSetup) return;

            //Map it to the prefab
            MapKey = prefab;

            NativeArray<Matrix4x4> localArray;
            NativeArray<Matrix4x4> worldArray;

            // Either this is the first component for the prefab or the arrays were emptied, so new
            // arrays of itemFactor are allocated and this slice takes indices 0 to itemFactor.
            if (!variationArr.ContainsKey(MapKey) || variationArr[MapKey] == null)
            {
                //Define the Variation Buffer
                GPUInstancerAPI.DefinePrototypeVariationBuffer<int>(manager, MapKey.prefabPrototype, textureBufferName);
                worldMat[MapKey] = new NativeArray<Matrix4x4>(itemFactor, Allocator.Persistent);
                localMat[MapKey] = new NativeArray<Matrix4x4>(itemFactor, Allocator.Persistent);
                variationArr[MapKey] = new int[itemFactor];

                _startIndex = 0;
                _endIndex = itemFactor;
            }

            else
            {
                // Otherwise the slice is appended: with 100 existing entries and an itemFactor of
                // 50, it spans 100 to 150 and the arrays grow to 150.
                _startIndex = worldMat[MapKey].Length;
                _endIndex = worldMat[MapKey].Length + itemFactor;
                
                
                ResizeNativeArr(this, _endIndex);
                
                
            }

            // The arrays are read after the possible resize, because ResizeNativeArr puts new
            // arrays into the dictionaries.
            localArray = localMat[MapKey];
            worldArray = worldMat[MapKey];

            for (int i = _startIndex; i < _endIndex; i++)
            {
                Vector3 worldPosition;

                if (_region == null)
                {
                    // Picks a random point in a boxSize rectangle centred on the origin; for
                    // example, (10, 4) gives x in -5..5 and y in -2..2, and that y later becomes
                    // local z.
                    worldPosition = new Vector2((Random.value - 0.5f) * boxSize.x, (Random.value - 0.5f) * boxSize.y);
                }
                
                else
                {
                 
                    // With a region, a random location inside its polygon is turned into an offset
                    // from the region centre.
                    var randomLocation = _region.polygonArea.GetRandomLocation();
                    var randPos = ConversionHelper.GetDistanceBetweenLocationsAsVector(_region.Center, randomLocation);
                    worldPosition = new
                        Vector2((float)randPos[0], (float)randPos[1]);
                }
                    

                Vector3 facing = Vector3.zero;

                if (randomFacingRange > 0f)
                {
                    // For example, a range of 180 gives a yaw between -180 and 180 degrees.
                    facing = new Vector3(0, Random.value * randomFacingRange * 2 - randomFacingRange, 0);
                }

                // Instances lie on the local XZ plane at height 0, and their world matrix uses the
                // owner's transform as it is at this moment.
                localArray[i] = Matrix4x4.TRS(new Vector3(worldPosition.x, 0,worldPosition.y), Quaternion.Euler(facing), Vector3.one);
                worldArray[i] = owner.transform.localToWorldMatrix * localArray[i];

                // The integer Random.Range excludes its upper bound, so a value of 19 draws 0 to
                // 19.
                int variation = Random.Range(0, textureVarients + 1);

                // reject the weirdly messed up values
                if (variation > 4)
                {
                    // Values 5 to 9 and above 14 are redrawn at most twice, and the last draw is
                    // kept whatever it is.
                    if (10 > variation || variation > 14)
                    {
                        variation = Random.Range(0, textureVarients + 1);
                        if (variation > 4)
                        {
                            if (10 > variation || variation > 14)
                            {
                                variation = Random.Range(0, textureVarients + 1);
                            }
                        }
                    }
                }

                variationArr[MapKey][i] = variation;
            }

            localMat[MapKey] = localArray;
            worldMat[MapKey] = worldArray;
            
            manager.Awake();


            // Re-registers the whole shared array, so every component's instances for this prefab
            // are uploaded again, not only the new slice.
            GPUInstancerAPI.InitializeWithMatrix4x4Array(manager, MapKey.prefabPrototype, worldMat[MapKey].ToArray());
            GPUInstancerAPI.DefineAndAddVariationFromArray<int>(manager, MapKey.prefabPrototype, textureBufferName,
                variationArr[MapKey]);


            _isSetup = true;
            // _isInit stays true after cleanup, which lets SetRenderStatus run Setup again later.
            _isInit = true;

            //Store the sliceSize
            if (!_sliceSizes.ContainsKey(MapKey))
            {
                _sliceSizes[MapKey] = new List<GPUISlice>();
            }
            
            // Appended last, which matches the indices taken above at the end of the arrays,
            // including after a cleanup and a new Setup.
            _sliceSizes[MapKey].Add(new GPUISlice(){component = this,sliceSize = itemFactor});
            
            _cachedItemFactor = itemFactor;

        }

        /// <summary>
        /// Computes each world matrix as localToWorld times its local matrix. Safety checks are
        /// disabled on the slices so that jobs from several components can write disjoint parts of
        /// the same shared arrays.
        /// </summary>
        [BurstCompile(OptimizeFor = OptimizeFor.Performance, CompileSynchronously = true)]
        struct TransformJob : IJobParallelFor
        {
            [ReadOnly] [NativeDisableContainerSafetyRestriction] public NativeSlice<Matrix4x4> localArray;
            [NativeDisableContainerSafetyRestriction] public NativeSlice<Matrix4x4> worldArray;
            public Matrix4x4 localToWorld;

            public void Execute(int index)
            {
                worldArray[index] = localToWorld * localArray[index];
            }
        }

        /// <summary>
        /// Does nothing until set up or while the prefab's world array is missing. It schedules one
        /// job over this slice in batches of 64, which LateUpdate completes.
        /// </summary>
        private void Update()
        {
            if (!_isSetup || !worldMat.ContainsKey(MapKey) || !worldMat[MapKey].IsCreated) return;

            // The indices are looked up again because another component's cleanup may have moved
            // this slice.
            GetSliceIndexes(this, ref _startIndex, ref _endIndex);
            
            TransformJob job = new TransformJob
            {
                localArray = localMat[MapKey].Slice(_startIndex, _cachedItemFactor),
                worldArray = worldMat[MapKey].Slice(_startIndex, _cachedItemFactor),
                localToWorld = owner.transform.localToWorldMatrix
            };

            handle = job.Schedule(_cachedItemFactor, 64);
        }

        // late update for final position calculation
        private void LateUpdate()
        {
            if (!_isSetup || !worldMat.ContainsKey(MapKey) || !worldMat[MapKey].IsCreated) return;

            // The job must finish before the world array is read for the visibility buffer.
            handle.Complete();

            GetSliceIndexes(this, ref _startIndex, ref _endIndex);

            // Pushes only this component's slice of the shared world array to the GPU Instancer
            // buffer.
            GPUInstancerAPI.UpdateVisibilityBufferWithNativeArray(manager, MapKey.prefabPrototype, worldMat[MapKey], _startIndex,
                _startIndex, _cachedItemFactor);
        }

        public void OnDestroy() => CleanupRendering();
    #endregion

    // call Dispose on native containers for manual memory clean-up
    private void CleanupRendering()
        {
            // The flag makes a second call, such as OnDestroy after SetRenderStatus(false), return
            // at once.
            if (!_isSetup) return;
            _isSetup = false;

            if (!handle.IsCompleted)
                handle.Complete();
            
            GetSliceIndexes(this, ref _startIndex, ref _endIndex);
            
            // The slice is cut out before its entry leaves _sliceSizes, so the indices found above
            // still refer to it.
            ShrinkNativeArr(this, _startIndex, _endIndex);
            
            //Update the slice size list
            _sliceSizes[MapKey].Remove(new GPUISlice(){component = this});

            // A null variation array means no instances remain, so the manager gets a one-element
            // array of default matrices instead of the disposed data.
            if (variationArr[MapKey] != null)
            {
                // Otherwise the remaining instances and their variations are uploaded again.
                GPUInstancerAPI.InitializeWithMatrix4x4Array(manager, MapKey.prefabPrototype,worldMat[MapKey].ToArray());
                GPUInstancerAPI.UpdateVariationFromArray(manager, MapKey.prefabPrototype, textureBufferName,
                    variationArr[MapKey], 0, 0, 0);
            }
            else
            {
                GPUInstancerAPI.InitializeWithMatrix4x4Array(manager, MapKey.prefabPrototype,new Matrix4x4[1]);
            }

        }

        /// <summary>
        /// Stores the flag first and acts only once initialised. True runs Setup when rendering was
        /// torn down, false tears it down when set up, and other combinations change nothing.
        /// </summary>
        private void SetRenderStatus(bool value)
        {
            _isRendering = value;

            if (!_isInit) return;

            if (_isRendering && !_isSetup)
            {
                Setup();
                return;
            }

            if (!_isRendering && _isSetup)
            {
                CleanupRendering();
                return;
            }
        }

        /// <summary>
        /// Walks the prefab's slices, summing sizes until it finds the caller; sizes [100, 50, 30]
        /// give the third slice 150 to 180. If the caller is absent, it logs a warning and leaves
        /// the ref values unchanged.
        /// </summary>
        private static void GetSliceIndexes(GPUIMassComponent caller, ref int startIndex, ref int endIndex)
        {
            int current = 0;
            for (int i = 0; i < _sliceSizes[caller.MapKey].Count; i++)
            {
                if (_sliceSizes[caller.MapKey][i].component.Equals(caller))
                {
                    startIndex = current;
                    endIndex = current + _sliceSizes[caller.MapKey][i].sliceSize;
                    return;
                }

                current += _sliceSizes[caller.MapKey][i].sliceSize;
            }

            Logger.ZLogWarning($"Could not find slice!");

        }

        /// <summary>
        /// Completes every job on this prefab's arrays, because they hold slices of the arrays
        /// about to be disposed. It then copies the arrays to managed memory, pads all three with
        /// default entries up to newSize, and rebuilds the native arrays.
        /// </summary>
        private static void ResizeNativeArr(GPUIMassComponent caller, int newSize)
        {
            lock (_lock)
            {
                CompleteSliceJobs(caller);
                int newIndices = newSize - worldMat[caller.MapKey].Length;

                Matrix4x4[] managedWorld = worldMat[caller.MapKey].ToArray();
                managedWorld = managedWorld.Concat(new Matrix4x4[newIndices]).ToArray();

                Matrix4x4[] managedLocal = localMat[caller.MapKey].ToArray();
                managedLocal = managedLocal.Concat(new Matrix4x4[newIndices]).ToArray();

                variationArr[caller.MapKey] = variationArr[caller.MapKey].Concat(new int[newIndices]).ToArray();

                worldMat[caller.MapKey].Dispose();
                localMat[caller.MapKey].Dispose();

                worldMat[caller.MapKey] = new NativeArray<Matrix4x4>(managedWorld, Allocator.Persistent);
                localMat[caller.MapKey] = new NativeArray<Matrix4x4>(managedLocal, Allocator.Persistent);
            }
        }

        /// <summary>
        /// Cuts startIndex to endIndex out of all three arrays; removing 100..150 from 180 entries
        /// keeps 0..100 and 150..180, for a length of 130.
        /// </summary>
        private static void ShrinkNativeArr(GPUIMassComponent caller, int startIndex, int endIndex)
        {
            lock (_lock)
            {
                CompleteSliceJobs(caller);
                int indicesToRemove = endIndex - startIndex;
                int oldLenght = worldMat[caller.MapKey].Length;
                int newLength = worldMat[caller.MapKey].Length - indicesToRemove;
            
                Matrix4x4[] managedWorld = worldMat[caller.MapKey].ToArray();
                IEnumerable<Matrix4x4> newWorldMatrix4X4s = managedWorld[..startIndex].Concat(managedWorld[endIndex..oldLenght]);

                Matrix4x4[] managedLocal = localMat[caller.MapKey].ToArray();
                IEnumerable<Matrix4x4> newLocalMatrix4X4S = managedLocal[..startIndex].Concat(managedLocal[endIndex..oldLenght]);
                
                worldMat[caller.MapKey].Dispose();
                localMat[caller.MapKey].Dispose();

                // When the last slice goes, the native arrays stay disposed and the null variation
                // entry marks the prefab as empty for CleanupRendering and the next Setup.
                if (newLength == 0)
                {
                    variationArr[caller.MapKey] = null;
                    return;
                }

                variationArr[caller.MapKey] = variationArr[caller.MapKey][..startIndex]
                    .Concat(variationArr[caller.MapKey][endIndex..oldLenght])
                    .ToArray();
                
                worldMat[caller.MapKey] = new NativeArray<Matrix4x4>(newLength, Allocator.Persistent);
                localMat[caller.MapKey] = new NativeArray<Matrix4x4>(newLength, Allocator.Persistent);
                
                worldMat[caller.MapKey].CopyFrom(newWorldMatrix4X4s.ToArray());
                localMat[caller.MapKey].CopyFrom(newLocalMatrix4X4S.ToArray());
            }
        }

        /// <summary>
        /// Completes the transform jobs of every component sharing the caller's prefab buffers.
        /// </summary>
        private static void CompleteSliceJobs(GPUIMassComponent caller)
        {
            if (!_sliceSizes.TryGetValue(caller.MapKey, out List<GPUISlice> slices)) return;
            foreach (GPUISlice slice in slices) slice.component.handle.Complete();
        }

        /// <summary>
        /// Replaces an already-created logger so that the next access builds a new one, as in
        /// DeviceComponent.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void OnRuntimeInitializeOnLoadMethod()
        {
            if (_loggerLazy.IsValueCreated)
            {
                _loggerLazy = new(()=> ZLog.GetLogger<GPUIMassComponent>());

            }
        }
    }
}
