/*
 * Builds Unity GameObjects from a serialized PELDEVIK file, running as a coroutine. The bytes come
 * either from the import file or from the raw input data. A background task deserializes them and
 * indexes every list into dictionaries keyed by transform or asset ID. The coroutine then creates
 * and parents GameObjects, builds meshes, then textures, materials and mesh renderers, and hands
 * the root objects over as the result. Later stages read the maps filled by earlier ones, so the
 * order is fixed. Cancel sets a flag and clears the callbacks, and each stage checks that flag and
 * the processing state before going on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.GeneralImportService;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Utilities.UnityEngineUtils;
using CalriNia.Services.CADImportService;
using UnityEngine;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;

namespace CalriNia.Peldevik
{
    /// <summary>
    /// Runs an PELDEVIK import as a coroutine in fixed stages: background deserialization, then
    /// GameObjects and hierarchy, meshes, textures, materials and renderers, and finally the
    /// result. Every stage checks the cancel flag and the processing state first, so a cancel or a
    /// failure stops the chain at the next check.
    /// </summary>
    internal class PeldevikImportProcess : PeldevikProcessor<PeldevikImportArgs>, ICalriNiaImportProcess
    {
        /// <summary>
        /// Factory that turns an object name into a new GameObject. Every PELDEVIK object gets its
        /// GameObject from here.
        /// </summary>
        private readonly Func<string, GameObject> _createdGameObject;


        /// <summary>
        ///     Dispatcher for importing Peldevik-files.
        /// </summary>
        public PeldevikImportProcess(Func<string, GameObject> createdGameObject)
        {
            // The factory is only stored here and is called once per PELDEVIK object in
            // CreateHierarchy.
            _createdGameObject = createdGameObject;
        }


        #region Public Fields

        /// <summary>
        /// Passed to every CreateMaterial call, together with the full texture map.
        /// </summary>
        public Shader DefaultShader;
        /// <summary>
        /// Cast to int and assigned to every GameObject created in CreateHierarchy.
        /// </summary>
        public UnityLayer Layer;

        #endregion

        #region private properties

        /// <summary>
        /// Set by the background deserialization and stays null if reading the bytes throws.
        /// </summary>
        private PeldevikFile _peldevikFile;

        /// <summary>
        /// Only incremented, once per indexed item during the collect pass, and divided by
        /// _initializationMax in _progress.
        /// </summary>
        private int _initializationCount;

        /// <summary>
        ///     Keys are TransformId. Contains all peldevik objects sorted by their transform IDs.
        /// </summary>
        private readonly Dictionary<int, PeldevikObject> _transformIdPeldevikObjectMap = new Dictionary<int, PeldevikObject>();

        /// <summary>
        ///     Keys are TransformId. Contains all peldevik transforms sorted by their transform IDs.
        /// </summary>
        private readonly Dictionary<int, PeldevikTransform> _transformIdPeldevikTransformMap = new Dictionary<int, PeldevikTransform>();

        /// <summary>
        ///     Keys are AssetId. Contains all peldevik meshes sorted by their asset IDs.
        /// </summary>
        private readonly Dictionary<int, PeldevikMesh> _meshIdPeldevikMeshMap = new Dictionary<int, PeldevikMesh>();

        /// <summary>
        ///     Keys are AssetId. Contains all peldevik materials sorted by their asset IDs.
        /// </summary>
        private readonly Dictionary<int, PeldevikMaterial> _assetIdPeldevikMaterialMap = new Dictionary<int, PeldevikMaterial>();

        /// <summary>
        ///     Keys are AssetId. Contains all peldevik textures sorted by their asset IDs.
        /// </summary>
        private readonly Dictionary<int, PeldevikTexture> _assetIdPeldevikTextureMap = new Dictionary<int, PeldevikTexture>();

        /// <summary>
        ///     Keys are TransformId. Contains PELDEVIK-Renderer sorted by its TransformID.
        /// </summary>
        private readonly Dictionary<int, PeldevikRenderer> _transformIdPeldevikRendererMap = new Dictionary<int, PeldevikRenderer>();

        /// <summary>
        /// Filled in the first loop of CreateHierarchy and then read for parenting and for
        /// attaching renderers.
        /// </summary>
        private readonly Dictionary<int, GameObject> _transformIdGameObjectMap = new Dictionary<int, GameObject>();

        /// <summary>
        /// Textures built in CreateTextures, passed whole to every CreateMaterial call.
        /// </summary>
        private readonly Dictionary<int, Texture2D> _assetIdTexture2DMap = new Dictionary<int, Texture2D>();

        /// <summary>
        /// Materials by asset ID, looked up through each renderer's SharedMaterialIds.
        /// </summary>
        private readonly Dictionary<int, Material> _assetIdMaterialMap = new Dictionary<int, Material>();

        /// <summary>
        /// Meshes by asset ID, looked up through each renderer's MeshComponentId.
        /// </summary>
        private readonly Dictionary<int, Mesh> _assetIdMeshMap = new Dictionary<int, Mesh>();

        /// <summary>
        /// Holds only root GameObjects, those whose ParentId is -1, and these become the import
        /// result.
        /// </summary>
        private readonly List<GameObject> _results = new List<GameObject>();

        /// <summary>
        /// Starts at 1 so _progress cannot divide by zero before deserialization sets the real
        /// total.
        /// </summary>
        private int _initializationMax = 1;

        /// <summary>
        /// Set only by Cancel, and read at the start of every stage and inside the loops.
        /// </summary>
        private bool _isCanceled;


        private FileImportEventArgs _fileImportEventArgs { get; set; }

        private float _progress
        {
            get
            {
                // The float cast avoids integer division. Example: 4 objects, 4 transforms, 3
                // meshes, 2 materials, 1 renderer and 0 textures give a total of 14, so after 7
                // collected items this yields 0.5.
                return _initializationCount / (float) _initializationMax;
            }
        }

        #endregion

        #region Offset Fields

        /// <summary>
        /// The three offset values become the local scale, position and rotation of every root
        /// object, in place of the file's own transform values.
        /// </summary>
        public Vector3 OffsetScale = Vector3.one;

        public Vector3 OffsetPosition = Vector3.zero;

        public Quaternion OffsetRotation = Quaternion.identity;

        #endregion

        #region IEnumerators

        /// <summary>
        ///     Specifies the import order of Peldevik-Files.
        /// </summary>
        /// <returns></returns>
        protected override IEnumerator ProcessingRoutine()
        {
            // A process canceled before it starts never hands over its progress callback or raises
            // events.
            if (_isCanceled)
            {
                yield break;
            }
            
            // Hands InvokeOnProgress to the args as their progress callback.
            ProcessingArgs.InitializeProgressSupport(InvokeOnProgress);
            
            yield return CreatePeldevikObject();

            if (_isCanceled)
            {
                yield break;
            }
            
            // A failure reported through InvokeOnFail changes the state, not the cancel flag, so
            // both are checked after every stage.
            if (ProcessingArgs.CurrentState != PeldevikProcessingState.Progress)
            {
                yield break;
            }

            yield return CreateHierarchy();

            if (_isCanceled)
            {
                yield break;
            }

            // A step is marked complete only once its stage has returned without being canceled.
            ProcessingArgs.ProcessingStateInformation.SetProgress(PeldevikProcessingStep.Hierarchy, 1.0f);

            if (ProcessingArgs.CurrentState != PeldevikProcessingState.Progress)
            {
                yield break;
            }

            yield return CreateMeshes();

            if (_isCanceled)
            {
                yield break;
            }

            ProcessingArgs.ProcessingStateInformation.SetProgress(PeldevikProcessingStep.Mesh, 1.0f);
            
            if (ProcessingArgs.CurrentState != PeldevikProcessingState.Progress)
            {
                yield break;
            }

            yield return CreateRendererMaterialsAndTexture();

            if (_isCanceled)
            {
                yield break;
            }

            ProcessingArgs.ProcessingStateInformation.SetProgress(PeldevikProcessingStep.Renderer, 1.0f);

            if (ProcessingArgs.CurrentState != PeldevikProcessingState.Progress)
            {
                yield break;
            }

            // Reached only when every stage left the state at Progress.
            yield return FinishImport();
        }

        private IEnumerator CreatePeldevikObject()
        {
            if (_isCanceled)
            {
                yield break;
            }
            
            // Set before the task starts, so the wait loop below cannot see false too early. The
            // task clears the flag only at the end of a successful run.
            _isInAsyncTask = true;

#pragma warning disable 4014
            // The task is not awaited. Instead the coroutine polls _isInAsyncTask once per frame,
            // so the main thread keeps running while file reading and deserialization run on the
            // thread pool.
            Task.Run(async () => { await DeserializeFromBytesAsync(); });
#pragma warning restore 4014

            // After a failure the flag stays true, so the loop then ends only through the cancel
            // check or the state check.
            while (_isInAsyncTask)
            {
                if (_isCanceled)
                {
                    yield break;
                }
                yield return null;

                if (ProcessingArgs.CurrentState != PeldevikProcessingState.Progress)
                {
                    yield break;
                }

                // Copies the task's current step and collect fraction into the progress info once
                // per frame.
                ProcessingArgs.ProcessingStateInformation.SetProgress(_asyncStep, _progress);
            }
        }

        private bool _isInAsyncTask;
        private PeldevikProcessingStep _asyncStep;
        private Transform _targetSceneRoot;

        /// <summary>
        /// Runs on a thread pool thread. It gets the bytes from the file or from InputData,
        /// deserializes a PeldevikFile, then indexes each list by ID. Any exception is added to the
        /// exception stack and reported through InvokeOnFail.
        /// </summary>
        private async Task DeserializeFromBytesAsync()
        {
            
            _asyncStep = PeldevikProcessingStep.Initialization;

            try
            {
                // Preparing ArraySegment of raw data for deserialization
                ProcessingArgs.ProcessingStateInformation.SetProgress(_asyncStep, 0.2f);
                // Filled in one of two places: just below from InputData when there is no file, or
                // further down after the file is opened.
                ArraySegment<byte> byteArraySegment = default(ArraySegment<byte>);

                if (ProcessingArgs.FileImportEventArgs.File == null)
                {
                    byteArraySegment = new ArraySegment<byte>(ProcessingArgs.InputData);
                    ProcessingArgs.ProcessingStateInformation.SetProgress(_asyncStep, 0.5f);
                }
                else
                {
                    ICalriNiaFile targetFile = ProcessingArgs.FileImportEventArgs.File;
                    
                    // check
                    bool result = await targetFile.ExistsAsync(null, null, true);
                    ProcessingArgs.ProcessingStateInformation.SetProgress(_asyncStep, 0.4f);
                    // A missing file fails the import without adding an exception entry, and
                    // _isInAsyncTask stays true.
                    if (!result)
                    {
                        InvokeOnFail();
                        return;
                    }
                }
                
                ProcessingArgs.ProcessingStateInformation.SetProgress(_asyncStep, 1.0f);

                _asyncStep = PeldevikProcessingStep.Serialization;
                ProcessingArgs.ProcessingStateInformation.SetProgress(_asyncStep, 0.4f);
                
                
                // Read again because targetFile is scoped to the else branch above; null here
                // means InputData was already wrapped.
                ICalriNiaFile targetFileForAsync = ProcessingArgs.FileImportEventArgs.File;
                if (targetFileForAsync != null)
                {
                    // load the Peldevik asynchronously
                    var bytes = await targetFileForAsync.OpenBinaryAsync(null, null,
                        null, true);
                    
                    byteArraySegment = new ArraySegment<byte>(bytes);
                    ProcessingArgs.ProcessingStateInformation.SetProgress(_asyncStep, 0.7f);
                }

                // preparing deserialization
                var serializationProvider = new BinarySerializationProvider();
                // Passed by ref so the reader can advance the segment, and any read error lands in
                // the catch below.
                _peldevikFile = serializationProvider.ReadSynchronizable<PeldevikFile>(ref byteArraySegment);
            }
            catch (Exception exception)
            {
                ProcessingArgs.ProcessingStateInformation.ExceptionStack.Add(exception);
                InvokeOnFail();
                return;
            }

            ProcessingArgs.ProcessingStateInformation.SetProgress(_asyncStep, 1.0f);

            // The sum of all six list counts is the denominator of _progress. An empty file gives
            // 0, which is clamped to 1 below.
            _initializationMax = _peldevikFile.MeshList.Count + _peldevikFile.MaterialList.Count
                                                          + _peldevikFile.ObjectList.Count + _peldevikFile.RendererList.Count +
                                                          _peldevikFile.TextureList.Count + _peldevikFile.TransformList.Count;

            if (_initializationMax <= 0)
            {
                _initializationMax = 1;
            }

            _asyncStep = PeldevikProcessingStep.Collect;
            PrepareCurrentCounter(_initializationMax, _asyncStep);

            // Duplicate IDs overwrite each other, so the last entry with a given ID wins, but
            // every entry still counts toward progress.
            foreach (var peldevikObject in _peldevikFile.ObjectList)
            {
                _initializationCount += 1;
                _transformIdPeldevikObjectMap[peldevikObject.TransformId] = peldevikObject;
            }

            foreach (var peldeVikTransform in _peldevikFile.TransformList)
            {
                _initializationCount += 1;

                _transformIdPeldevikTransformMap[peldeVikTransform.TransformId] = peldeVikTransform;
            }

            foreach (var peldeVikMaterial in _peldevikFile.MaterialList)
            {
                _initializationCount += 1;

                _assetIdPeldevikMaterialMap[peldeVikMaterial.AssetId] = peldeVikMaterial;
            }

            foreach (var peldeVikMesh in _peldevikFile.MeshList)
            {
                _initializationCount += 1;

                _meshIdPeldevikMeshMap[peldeVikMesh.AssetId] = peldeVikMesh;
            }

            foreach (var peldeVikRenderer in _peldevikFile.RendererList)
            {
                _initializationCount += 1;

                _transformIdPeldevikRendererMap[peldeVikRenderer.TransformId] = peldeVikRenderer;
            }

            foreach (var peldeVikTexture in _peldevikFile.TextureList)
            {
                _initializationCount += 1;
                _assetIdPeldevikTextureMap[peldeVikTexture.AssetId] = peldeVikTexture;
            }

            ProcessingArgs.ProcessingStateInformation.SetProgress(_asyncStep, 1.0f);
            // Cleared only here, after all maps are filled, which releases the wait loop in
            // CreatePeldevikObject.
            _isInAsyncTask = false;
        }

        private IEnumerator CreateHierarchy()
        {
            if (_isCanceled)
            {
                yield break;
            }
            
            // Budgets two units per object, one for the creation pass and one for the parenting
            // pass.
            PrepareCurrentCounter(_transformIdPeldevikObjectMap.Count * 2, PeldevikProcessingStep.Hierarchy);

            // Every GameObject is created before any parenting, so a transform may name a parent
            // that comes later in the map.
            foreach (var transformId in _transformIdPeldevikObjectMap.Keys)
            {
                if (_isCanceled)
                {
                    yield break;
                }

                var peldevikObject = _transformIdPeldevikObjectMap[transformId];

                var go = _createdGameObject(peldevikObject.Name);
                go.layer = (int) Layer;

                _transformIdGameObjectMap[transformId] = go;

                // Yields a frame whenever CheckFPSElapsedAndProgress returns true, which spreads
                // the work over several frames.
                if (CheckFPSElapsedAndProgress())
                {
                    yield return null;
                }
            }

            foreach (var transformId in _transformIdPeldevikTransformMap.Keys)
            {
                if (_isCanceled)
                {
                    // Unlike the first loop this uses break, so the method returns normally and
                    // the caller's cancel check stops the chain.
                    break;
                }

                var peldevikTransform = _transformIdPeldevikTransformMap[transformId];

                // Each transform ID needs a GameObject from the first loop, otherwise the indexer
                // throws KeyNotFoundException.
                var objectTransform = _transformIdGameObjectMap[transformId].transform;

                // ParentId -1 marks a root object, which goes under the target scene root with the
                // offset values instead of its file transform.
                if (peldevikTransform.ParentId == -1)
                {
                    objectTransform.SetParent(_targetSceneRoot);
                    objectTransform.localPosition = OffsetPosition;
                    objectTransform.localRotation = OffsetRotation;
                    objectTransform.localScale = OffsetScale;

                    _results.Add(objectTransform.gameObject);
                }
                else
                {
                    // A non-root ParentId must name an object created in the first loop, or this
                    // lookup throws.
                    var parentTransform = _transformIdGameObjectMap[peldevikTransform.ParentId].transform;

                    objectTransform.SetParent(parentTransform);
                    // Scale, position and rotation are set after SetParent, so they are taken as
                    // local to the new parent.
                    objectTransform.localScale = peldevikTransform.LocalScale;
                    objectTransform.localPosition = peldevikTransform.LocalPosition;
                    objectTransform.localRotation = peldevikTransform.LocalRotation;

                    if (CheckFPSElapsedAndProgress())
                    {
                        yield return null;
                    }
                }
            }
        }

        private IEnumerator CreateMeshes()
        {
            if (_isCanceled)
            {
                yield break;
            }
            
            var count = _meshIdPeldevikMeshMap.Count;
            PrepareCurrentCounter(count, PeldevikProcessingStep.Mesh);

            foreach (var assetId in _meshIdPeldevikMeshMap.Keys)
            {
                if (_isCanceled)
                {
                    break;
                }

                // Meshes do not depend on the hierarchy and are stored by asset ID for
                // CreateRenderer.
                var mesh = _meshIdPeldevikMeshMap[assetId].CreateMesh();
                _assetIdMeshMap[assetId] = mesh;

                if (CheckFPSElapsedAndProgress())
                {
                    yield return null;
                }
            }
        }


        private IEnumerator CreateRendererMaterialsAndTexture()
        {
            if (_isCanceled)
            {
                yield break;
            }
            
            // A single counter covers all three sub-steps: renderers, textures and materials
            // together.
            var count = _transformIdPeldevikRendererMap.Count + _assetIdPeldevikTextureMap.Count + _assetIdPeldevikMaterialMap.Count;
            PrepareCurrentCounter(count, PeldevikProcessingStep.Renderer);

            // Textures come first because CreateMaterial receives the finished texture map.
            // Materials come next because renderers look them up by ID.
            yield return CreateTextures();

            if (_isCanceled)
            {
                yield break;
            }
            
            if (ProcessingArgs.CurrentState != PeldevikProcessingState.Progress)
            {
                yield break;
            }

            yield return CreateMaterials();

            if (_isCanceled)
            {
                yield break;
            }
            
            if (ProcessingArgs.CurrentState != PeldevikProcessingState.Progress)
            {
                yield break;
            }

            yield return CreateRenderer();
        }


        private IEnumerator CreateTextures()
        {
            if (_isCanceled)
            {
                yield break;
            }
            
            foreach (var assetId in _assetIdPeldevikTextureMap.Keys)
            {
                if (_isCanceled)
                {
                    break;
                }

                var texture = _assetIdPeldevikTextureMap[assetId].CreateTextureAsset();
                _assetIdTexture2DMap[assetId] = texture;

                // Stops the loop as soon as the state leaves Progress.
                if (ProcessingArgs.CurrentState != PeldevikProcessingState.Progress)
                {
                    break;
                }

                if (CheckFPSElapsedAndProgress())
                {
                    yield return null;
                }
            }
        }

        private IEnumerator CreateMaterials()
        {
            if (_isCanceled)
            {
                yield break;
            }
            
            foreach (var assetId in _assetIdPeldevikMaterialMap.Keys)
            {
                if (_isCanceled)
                {
                    break;
                }

                // Each material receives the complete texture map and DefaultShader; which
                // textures it uses is decided inside CreateMaterial.
                var material =
                    _assetIdPeldevikMaterialMap[assetId].CreateMaterial(_assetIdTexture2DMap, DefaultShader);
                _assetIdMaterialMap[assetId] = material;

                if (ProcessingArgs.CurrentState != PeldevikProcessingState.Progress)
                {
                    break;
                }

                if (CheckFPSElapsedAndProgress())
                {
                    yield return null;
                }
            }
        }

        private IEnumerator CreateRenderer()
        {
            if (_isCanceled)
            {
                yield break;
            }
            
            foreach (var transformId in _transformIdPeldevikRendererMap.Keys)
            {
                if (_isCanceled)
                {
                    break;
                }

                var rendererData = _transformIdPeldevikRendererMap[transformId];
                var go = _transformIdGameObjectMap[transformId];

                // Both components are added for each renderer entry. The transform ID must have a
                // GameObject and MeshComponentId must have a built mesh, otherwise the lookups
                // throw.
                var meshRenderer = go.AddComponent<MeshRenderer>();
                var meshFilter = go.AddComponent<MeshFilter>();

                var mesh = _assetIdMeshMap[rendererData.MeshComponentId];
                meshFilter.sharedMesh = mesh;

                var materials = new List<Material>();

                // Materials keep the order of SharedMaterialIds, so renderer slot i uses the i-th
                // ID. An ID with no material throws.
                foreach (var materialId in rendererData.SharedMaterialIds)
                {
                    if (_isCanceled)
                    {
                        yield break;
                    }
                    materials.Add(_assetIdMaterialMap[materialId]);
                }

                meshRenderer.sharedMaterials = materials.ToArray();

                if (ProcessingArgs.CurrentState != PeldevikProcessingState.Progress)
                {
                    break;
                }

                if (CheckFPSElapsedAndProgress())
                {
                    yield return null;
                }
            }
        }

        private IEnumerator FinishImport()
        {
            if (_isCanceled)
            {
                yield break;
            }
            
            // Waits one frame before handing over the root objects and raising Completed.
            yield return null;
            // Passes only the root GameObjects; their children come along through the hierarchy.
            ProcessingArgs.FinishImport(_results.ToArray());
            InvokeOnComplete();
        }

        #endregion


        /// <summary>
        /// Stores the scene root used for root objects and wraps each callback so it receives
        /// ProcessingArgs.FileImportEventArgs. Because it uses +=, every call adds another set of
        /// handlers.
        /// </summary>
        public void Initialize(Transform targetSceneRoot, FileImportEventArgs fileImportEventArgs,
            Action<FileImportEventArgs> importCompletedSuccessfully,
            Action<FileImportEventArgs> importProgressUpdated,
            Action<FileImportEventArgs> importFailed, Action<FileImportEventArgs> importCanceled)
        {
            _targetSceneRoot = targetSceneRoot;
            _fileImportEventArgs = fileImportEventArgs;

            Completed += peldevikImportArgs =>
                importCompletedSuccessfully.Invoke(peldevikImportArgs.FileImportEventArgs);

            ProgressUpdated += peldevikImportArgs =>
                importProgressUpdated.Invoke(peldevikImportArgs.FileImportEventArgs);

            Failed += peldevikImportArgs => importFailed.Invoke(peldevikImportArgs.FileImportEventArgs);

            OnCancel += peldevikImportArgs => importCanceled.Invoke(peldevikImportArgs.FileImportEventArgs);
        }

        public void Cancel()
        {
            // The queued main-thread actions read these fields when they run, so clearing them
            // first keeps already queued completion, progress or failure events from firing.
            Completed = null;
            ProgressUpdated = null;
            Failed = null;

            // The coroutine sees this flag at its next check and stops.
            _isCanceled = true;
            // Raised directly on the caller's thread, not through the queue, and then cleared so a
            // second Cancel raises nothing.
            OnCancel?.Invoke(ProcessingArgs);
            OnCancel = null;
        }

        public void Cleanup()
        {
            // Drops all handlers without setting the cancel flag, so a running coroutine goes on
            // but raises no events.
            Completed = null;
            ProgressUpdated = null;
            OnCancel = null;
            Failed = null;
        }
        
    }
}
