/*
 * Turns the selected scene objects into a PeldevikFile in five coroutine stages, then writes it
 * out on a worker thread. The stages must run in order. Hierarchy records give each transform its
 * id, and mesh records give each mesh-bearing transform an asset id. Renderer records then look up
 * both, and object records finally look up each transform's record and renderer. Each stage fills
 * its own lookup keyed by the live Transform, and every id comes from the single _idGenerator
 * counter. After every stage the routine stops if the processing state has left Progress;
 * otherwise a background task serializes the file, optionally saves it, and reports success or
 * failure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using CalriNia.VeldeLin.Core.Application;
using CalriNia.VeldeLin.Definitions.FileIOService;
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.VeldeLin.Definitions.Transforms;
using CalriNia.VeldeLin.Utilities;
using CoroutineUtils = CalriNia.VeldeLin.Utilities.CoroutineUtils;
using UnityEngine;

namespace CalriNia.Peldevik
{
    /// <summary>
    /// Builds an PeldevikFile from ProcessingArgs.ObjectsToSave over several frames, then serializes it
    /// on a worker thread. Transform, asset and component ids all come from one counter, so an id
    /// is unique across every kind of record.
    /// </summary>
    public class PeldevikExporter : PeldevikProcessor<PeldevikExportArgs>
    {
        /// <summary>
        /// Maps each live transform to its record. It is filled in hierarchy order and read later
        /// for parent ids, renderer transform ids and object records.
        /// </summary>
        private readonly Dictionary<Transform, PeldevikTransform> _peldevikTransformLookup = new Dictionary<Transform, PeldevikTransform>();
        /// <summary>
        /// Mesh record per transform. Several transforms map to the same PeldevikMesh when they
        /// share a Mesh. A renderer whose transform has no entry here makes CollectRendererData
        /// throw KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Transform, PeldevikMesh> _meshLookup = new Dictionary<Transform, PeldevikMesh>();
        /// <summary>
        /// Filled by CollectRendererData and read by CreatePeldevikObject, which uses it to give a
        /// transform's object its renderer component id, if it has one.
        /// </summary>
        private readonly Dictionary<Transform, PeldevikRenderer> _rendererLookup = new Dictionary<Transform, PeldevikRenderer>();
        
        /// <summary>
        /// Maps each material to its asset id, so a material appears once in MaterialList however
        /// many renderers or slots use it.
        /// </summary>
        private readonly Dictionary<Material, int> _materialsToSerialize = new Dictionary<Material, int>();
        /// <summary>
        /// Not readonly because it is passed by ref to the PeldevikMaterial constructor.
        /// </summary>
        private Dictionary<Texture2D, int> _texturesToSerialize = new Dictionary<Texture2D, int>();
        private readonly Dictionary<Mesh, int> _meshesToSerialize = new Dictionary<Mesh, int>();
        
        /// <summary>
        /// Decides mesh sharing across transforms; unlike _meshesToSerialize, it is not cleared
        /// after the mesh stage.
        /// </summary>
        private readonly Dictionary<Mesh, PeldevikMesh> _peldevikMeshBySharedMesh = new Dictionary<Mesh, PeldevikMesh>();
        
        /// <summary>
        /// Filled by CollectObjects. Its order becomes the order of both TransformList and
        /// ObjectList.
        /// </summary>
        private readonly List<Transform> _transformsToExport = new List<Transform>();
        private readonly List<Renderer> _renderersToExport = new List<Renderer>();
        private readonly List<MeshFilter> _meshFiltersToExport = new List<MeshFilter>();
        private readonly List<SkinnedMeshRenderer> _skinnedMeshRenderersToExport = new List<SkinnedMeshRenderer>();
        
        /// <summary>
        /// Transforms passed directly in ObjectsToSave. They get parent id -1 even when they have a
        /// parent in the scene.
        /// </summary>
        private readonly HashSet<Transform> _rootTransforms = new HashSet<Transform>();
        
        
        /// <summary>
        /// Starts at 1 and only grows, so no record id is 0 or -1, and -1 stays free to mean no
        /// parent.
        /// </summary>
        private int _idGenerator = 1;
        private PeldevikVersion _version;
        private PeldevikFile _file;

        /// <summary>
        /// Yielding a nested IEnumerator runs that stage as a coroutine to its end before the next
        /// line runs, so each stage sees the lookups the earlier ones filled.
        /// </summary>
        protected override IEnumerator ProcessingRoutine()
        {
            CalnoDex.DebugLog("Starting PELDEVIK Export", this);
            
            _version = ProcessingArgs.ExportVersion;
            _file = new PeldevikFile(_version);
            
            
            ProcessingArgs.InitializeProgressSupport(InvokeOnProgress);
            
            yield return CollectObjects(ProcessingArgs.IncludeInactive);
            ProcessingArgs.ProcessingStateInformation.SetProgress(PeldevikProcessingStep.Initialization, 1f);
            // Whenever the state is anything but Progress after a stage, the routine ends here
            // without running later stages or serialization.
            if (ProcessingArgs.CurrentState != PeldevikProcessingState.Progress) yield break;
            
            yield return CollectHierarchyData();
            ProcessingArgs.ProcessingStateInformation.SetProgress(PeldevikProcessingStep.Hierarchy, 1f);
            if (ProcessingArgs.CurrentState != PeldevikProcessingState.Progress) yield break;

            yield return CollectMeshData();
            ProcessingArgs.ProcessingStateInformation.SetProgress(PeldevikProcessingStep.Mesh, 1f);
            if (ProcessingArgs.CurrentState != PeldevikProcessingState.Progress) yield break;

            yield return CollectRendererData();
            ProcessingArgs.ProcessingStateInformation.SetProgress(PeldevikProcessingStep.Renderer, 1f);
            if (ProcessingArgs.CurrentState != PeldevikProcessingState.Progress) yield break;
            
            yield return CreatePeldevikObject();
            ProcessingArgs.ProcessingStateInformation.SetProgress(PeldevikProcessingStep.Collect, 1f);
            if (ProcessingArgs.CurrentState != PeldevikProcessingState.Progress) yield break;
            
            // The task is not awaited. The coroutine ends at once, and SerializeToBytesAsync
            // reports the outcome itself from a thread-pool thread, so completion or failure
            // callbacks may arrive off the main thread.
            Task.Run(async () => await SerializeToBytesAsync());
        }

        private IEnumerator CollectObjects(bool includeInactive)
        {
            PrepareCurrentCounter(3, PeldevikProcessingStep.Initialization);
            
            // GetComponentsInChildren includes the object itself and lists a parent before its
            // children, which CollectHierarchyData relies on. If one selected object is a
            // descendant of another, its transforms are listed twice, and the second Add into
            // _peldevikTransformLookup throws.
            foreach (GameObject obj in ProcessingArgs.ObjectsToSave)
            {
                _rootTransforms.Add(obj.transform);
                _transformsToExport.AddRange(obj.GetComponentsInChildren<Transform>(includeInactive));
                if (CheckFPSElapsedAndProgress()) yield return null;
                
                _renderersToExport.AddRange(obj.GetComponentsInChildren<Renderer>(includeInactive));
                if (CheckFPSElapsedAndProgress()) yield return null;
                
                _meshFiltersToExport.AddRange(obj.GetComponentsInChildren<MeshFilter>(includeInactive));
                if (CheckFPSElapsedAndProgress()) yield return null;
                
                _skinnedMeshRenderersToExport.AddRange(obj.GetComponentsInChildren<SkinnedMeshRenderer>(includeInactive));
                if (CheckFPSElapsedAndProgress()) yield return null;
            }
        }

        private IEnumerator CollectHierarchyData()
        {
            PrepareCurrentCounter(_transformsToExport.Count, PeldevikProcessingStep.Hierarchy);
            foreach (Transform transform in _transformsToExport)
            {
                int parentId = -1;
                // A non-root's parent must already have a record. With the parent-first order, it
                // does for every transform under a selected root.
                if (!_rootTransforms.Contains(transform))
                {
                    parentId = _peldevikTransformLookup[transform.parent].TransformId;
                }

                // When SourceStates holds a saved TransformInfo for this transform, that pose is
                // written instead of the live one. Ids follow list order: starting from 1, a root
                // with two children gets 1, and the children get 2 and 3.
                PeldevikTransform peldevikTransform = !ProcessingArgs.SourceStates.TransformStates.ContainsKey(transform)
                    ? new PeldevikTransform(transform, _version, _idGenerator++, parentId)
                    : new PeldevikTransform(ProcessingArgs.SourceStates.TransformStates[transform], _version, _idGenerator++, parentId);

                _peldevikTransformLookup.Add(transform, peldevikTransform);
                
                _file.TransformList.Add(peldevikTransform);

                if (CheckFPSElapsedAndProgress()) yield return null;
            }
        }

        private IEnumerator CollectMeshData()
        {
            PrepareCurrentCounter(_meshFiltersToExport.Count, PeldevikProcessingStep.Mesh);
            foreach (MeshFilter meshFilter in _meshFiltersToExport)
            {
                AddMeshLookup(meshFilter.sharedMesh, meshFilter.name, meshFilter.transform);

                if (CheckFPSElapsedAndProgress()) yield return null;
            }

            // Skinned renderers run after all MeshFilters, so a mesh used only by skinned
            // renderers gets an asset id after every MeshFilter mesh.
            foreach (SkinnedMeshRenderer skinnedMeshRenderer in _skinnedMeshRenderersToExport)
            {
                AddMeshLookup(skinnedMeshRenderer.sharedMesh, skinnedMeshRenderer.name, skinnedMeshRenderer.transform);

                if (CheckFPSElapsedAndProgress()) yield return null;
            }
            
            // The mesh records and their asset ids are already in _file.MeshList, so this map is
            // empty from here on.
            _meshesToSerialize.Clear();
        }

        /// <summary>
        /// One PeldevikMesh is made per shared Mesh, and transforms using the same mesh reuse its asset
        /// id. A null sharedMesh throws ArgumentNullException. A transform with both a MeshFilter
        /// and a SkinnedMeshRenderer throws on the second Add.
        /// </summary>
        private void AddMeshLookup(Mesh sharedMesh, string alternativeName, Transform transform)
        {
            // Example: with the counter at 5, transforms A and B both use mesh M. A creates a
            // record with asset id 5 and moves the counter to 6. B finds that record and maps to
            // it, so both renderers later reference asset id 5.
            if (!_peldevikMeshBySharedMesh.TryGetValue(sharedMesh, out PeldevikMesh peldevikMesh))
            {
                int assetId = _idGenerator++;
                _meshesToSerialize.Add(sharedMesh, assetId);
                peldevikMesh = new PeldevikMesh(alternativeName, sharedMesh, assetId, _version);
                _file.MeshList.Add(peldevikMesh);
                _peldevikMeshBySharedMesh.Add(sharedMesh, peldevikMesh);
            }
            _meshLookup.Add(transform, peldevikMesh);
        }
        
        /// <summary>
        /// The material takes its id before PeldevikMaterial runs. The counter and texture map are
        /// passed by ref, so ids and texture entries created inside stay in this exporter's shared
        /// state.
        /// </summary>
        private int AddPeldevikMaterial(Material sharedMaterial)
        {
            int assetId = _idGenerator++;
            _materialsToSerialize.Add(sharedMaterial, assetId);
            PeldevikMaterial peldevikMaterial = new PeldevikMaterial(sharedMaterial, assetId, _version, ref _texturesToSerialize, ref _idGenerator, out List<PeldevikTexture> textures);
            _file.MaterialList.Add(peldevikMaterial);
            // Texture records built by the material constructor are appended right after it, so
            // the texture list grows with each new material.
            _file.TextureList.AddRange(textures);
            return assetId;
        }

        private void TryAddSharedMaterials(Material sharedMaterial, List<int> materialIds)
        {
            // A material seen before reuses its id. A null slot in the material array makes
            // ContainsKey throw ArgumentNullException.
            if (!_materialsToSerialize.ContainsKey(sharedMaterial))
            {
                materialIds.Add(AddPeldevikMaterial(sharedMaterial));
            }
            else
            {
                materialIds.Add(_materialsToSerialize[sharedMaterial]);
            }
        }

        private IEnumerator CollectRendererData()
        {
            PrepareCurrentCounter(_renderersToExport.Count, PeldevikProcessingStep.Renderer);
            
            // When saved materials for a renderer are present, they replace its live
            // sharedMaterials in the exported slot list.
            ReadOnlyDictionary<Renderer, Material[]> sourceStateMaterials = ProcessingArgs.SourceStates.OriginalMaterials;
            bool materialsSet = sourceStateMaterials != null;
            
            // Reused for every renderer. ToArray gives each PeldevikRenderer its own copy.
            List<int> materialIds = new List<int>();

            foreach (Renderer rend in _renderersToExport)
            {
                materialIds.Clear();

                if (materialsSet && sourceStateMaterials.ContainsKey(rend))
                {
                    foreach (Material sharedMaterial in sourceStateMaterials[rend])
                    {
                        TryAddSharedMaterials(sharedMaterial, materialIds);
                       
                        // These inner yields only pace frames. They do not advance the progress
                        // counter, which counts renderers.
                        if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed()) yield return null;
                    }
                }
                else
                {
                    foreach (Material sharedMaterial in rend.sharedMaterials)
                    {
                        TryAddSharedMaterials(sharedMaterial, materialIds);
                       
                        if (CoroutineUtils.FPSTimer.HasTimeForMaxFPSElapsed()) yield return null;
                    }
                }
                
                Transform transform = rend.transform;
                // The renderer id is taken after its materials, so ids interleave: with the
                // counter at 7 and two new materials, they get 7 and 8 and this renderer gets 9.
                // Both lookups throw KeyNotFoundException if the transform has no mesh entry, as
                // with a renderer lacking a MeshFilter or SkinnedMeshRenderer.
                PeldevikRenderer renderer = new PeldevikRenderer(rend, _version, _idGenerator++, _peldevikTransformLookup[transform].TransformId, _meshLookup[transform].AssetId, materialIds.ToArray());
                _file.RendererList.Add(renderer);
                _rendererLookup.Add(transform, renderer);

                if (CheckFPSElapsedAndProgress()) yield return null;
            }
        }
        
        /// <summary>
        /// Makes one PeldevikObject per transform, in hierarchy order. Its component list holds at most
        /// the renderer id.
        /// </summary>
        private IEnumerator CreatePeldevikObject()
        {
            PrepareCurrentCounter(_transformsToExport.Count, PeldevikProcessingStep.Collect);
            
            // Cleared and reused for each transform. PeldevikObject copies the ids, so clearing
            // does not change objects already built.
            List<int> componentIds = new List<int>();
            foreach (Transform transform in _transformsToExport)
            {
                componentIds.Clear();
                if (_rendererLookup.TryGetValue(transform, out PeldevikRenderer rend))
                {
                    componentIds.Add(rend.ComponentId);
                }
                
                PeldevikObject peldevikObject = new PeldevikObject(transform.gameObject, _peldevikTransformLookup[transform], _version, componentIds);
                _file.ObjectList.Add(peldevikObject);

                if (CheckFPSElapsedAndProgress()) yield return null;
            }
        }

        private async Task SerializeToBytesAsync()
        {
            try
            {
                // Runs on a thread-pool thread. Progress for this step passes 0.2, 0.6, 0.8 and 1.
                ProcessingArgs.ProcessingStateInformation.SetProgress(PeldevikProcessingStep.Serialization, 0.2f);
                byte[] binaryFileData = _file.ToBytes(new BinarySerializationProvider());
                ProcessingArgs.ProcessingStateInformation.SetProgress(PeldevikProcessingStep.Serialization, 0.6f);
                
                ICalriNiaFile peldevikFile = null;
                // With no target directory, or one that cannot be created, FinishExport still gets
                // the bytes, but peldevikFile stays null.
                if (ProcessingArgs.TargetDirectory != null)
                {
                    // With createIfNotExists, this tries to create the directory. The file
                    // TargetName plus .peldevik is written only when the call returns true.
                    bool dirExists = await ProcessingArgs.TargetDirectory.ExistsAsync(createIfNotExists: true);
                    ProcessingArgs.ProcessingStateInformation.SetProgress(PeldevikProcessingStep.Serialization, 0.8f);

                    if (dirExists)
                    {
                        peldevikFile = await ProcessingArgs.TargetDirectory.CreateBinaryFileAsync(ProcessingArgs.TargetName + ".peldevik", binaryFileData);
                    }
                }

                ProcessingArgs.ProcessingStateInformation.SetProgress(PeldevikProcessingStep.Serialization, 1f);
                ProcessingArgs.FinishExport(binaryFileData, peldevikFile);
            }
            catch (Exception e)
            {
                // A failure in serializing, directory creation, writing or FinishExport is
                // recorded and reported through InvokeOnFail, and InvokeOnComplete is then
                // skipped.
                ProcessingArgs.ProcessingStateInformation.ExceptionStack.Add(e);
                InvokeOnFail();
                return;
            }

            InvokeOnComplete();
        }
    }
}
