using System;
using System.Collections.Generic;
using UnityEngine;

namespace DynamicRaycastJobs
{
    /// <summary>
    /// This object contains all of the mesh data necessary to use DRCS. 
    /// The main data is the mesh data necessairy to run DRCS. 
    /// This object also contains the mesh LOD data for multi-LOD implementation, as well as the data for NativeContainers.
    /// </summary>
    [Serializable]
    [CreateAssetMenu(fileName = "DRC Mesh Data Object", menuName = "DRCS/Create DRC Mesh Data Object", order = 0)]
    public class DRCMO : ScriptableObject
    {
        [SerializeField] bool isReady;
        [SerializeField] bool mIsSharedAsseet = true;
        /// <summary>
        /// List of mesh data containing the data required to run DRCS. 
        /// Please dont touch this element if it is in the play mode
        /// </summary>
        [SerializeField] List<DRCMD> meshData = new List<DRCMD>();
        #region public Methods
        /// <summary>
        /// Not serialized, so it is not saved with the asset. Only DisposeNativeContainers sets it
        /// back to false.
        /// </summary>
        private bool isRuntimeReady = false;
        /// <summary>
        /// Call this function at your runtime script at the construction of to allocate the nativeContainers of your data! 
        /// This is needed only for runtime in build 
        /// But is needed in the unity editor playmode when in SleepMode as when you exit the sleep mode, all of the nativecontainers gets deallocated
        /// </summary>
        public void Load()
        {
            // The whole pass runs once until the containers are disposed. Slots that failed
            // InitializeMeshDataSlot are skipped and get no buffers.
            if (!isRuntimeReady)
            {
                for (int i = 0; i < meshData.Count; i++)
                {
                    if (MeshData[i].isValid)
                    {
                        if (!MeshData[i].nativeContainersAllocated)
                        {
                            MeshData[i].AllocateNativeContainers();
                        }
                    }
                }
                isRuntimeReady = true;
            }
        }

        private void InitializeSlots()
        {
            for (int i = 0; i < meshData.Count; i++)
            {
                MeshData[i].InitializeMeshDataSlot();
            }
        }
        private void DisposeNativeContainers()
        {
            // Dispose of all NativeContainers
            if (meshData != null)
            {
                // DRCMD.Dispose checks IsCreated on each buffer, so running it from both OnDisable
                // and OnDestroy is harmless.
                for (int i = 0; i < meshData.Count; i++)
                {
                    meshData[i].Dispose();
                }
            }
            isRuntimeReady = false;
        }

        /// <summary>
        /// Native buffers use Allocator.Persistent and are not freed automatically, so they are
        /// released whenever the asset is disabled.
        /// </summary>
        private void OnDisable()
        {
            DisposeNativeContainers();
        }

        private void OnDestroy()
        {
            DisposeNativeContainers();
        }

        /// <summary>
        /// This is a function that initializes all of the mesh data which is already populated. 
        /// If you want to use this function, please call it everytime after you did the changes to the data.
        /// </summary>
        /// <returns>Returns true if successfuly initialized </returns>
        public bool TryInitializeMeshData()
        {
            // Starts as true and is cleared by any slot that fails. The loop keeps going, so every
            // slot is still initialized.
            isReady = true;
            
            if (MeshData != null && MeshData.Count > 0)
            {
               
                for (int i = 0; i < MeshData.Count; i++)
                {
                    if (!MeshData[i].InitializeMeshDataSlot())
                        isReady = false;
                }
            }
            else
            {
                Debug.Log("DRCS.Warning: No mesh data slots added to the obejct");
                // A null or empty slot list counts as not ready.
                isReady = false;
            }

            return isReady;
        }
        /// <summary>
        /// This function renames the name of the asset. 
        /// It is used internally.
        /// </summary>
        /// <param name="_name"></param>
        public void InitializeMeshDataInternal(string _name)
        {
            name = _name;
        }
        /// <summary>
        /// This function adds new default lod data to the object
        /// </summary>
        public void Add()
        {
            // Recreates the list if it is null, so adding a slot never throws.
            if (meshData == null)
            {
                meshData = new List<DRCMD>();
            }
            DRCMD mD = new DRCMD();
            meshData.Add(mD);
        }
        /// <summary>
        /// This function add a custom lod data to the object 
        /// </summary>
        /// <param name="mD">Custom mesh Data</param>
        public void Add(DRCMD mD)
        {
            if (meshData == null)
            {
                meshData = new List<DRCMD>();
            }
            meshData.Add(mD);
        }
        /// <summary>
        /// This function creates a new lod element and sets its distance
        /// </summary>
        /// <param name="_id">Lod id (start from zero)</param>
        /// <param name="_dist">Lod cull distance</param>
        public void Add(int _id, float _dist)
        {
            if (meshData == null)
            {
                meshData = new List<DRCMD>();
            }
            DRCMD mD = new DRCMD(_id,_dist);
            meshData.Add(mD);
        }
        /// <summary>
        /// This function creates a new lod element with new display mesh, raycast mesh and cull distance
        /// </summary>
        /// <param name="_id">Lod id (start from zero)</param>
        /// <param name="_dist"></param>
        public void Add(int _id, Mesh _meshV, Mesh _meshI, float _dist)
        {
            if (meshData == null)
            {
                meshData = new List<DRCMD>();
            }
            DRCMD mD = new DRCMD(_id,_meshV,_meshI,_dist);
            meshData.Add(mD);
        }
        /// <summary>
        /// this function checks if tags in a specific lod element is valid or the same from the mesh from vertex data
        /// </summary>
        /// <param name="lodID">Lod id (start from zero)</param>
        public bool CheckTags(int lodID)
        {
            // Returns false when the asset holds no slot at lodID.
            if (meshData != null && meshData.Count > lodID)
                return meshData[lodID].CheckTags();
            else
                return false;
        }
        /// <summary>
        /// This function tries to initialize tags and sets it to empty at the same time. 
        /// Call function when you add tags or clear tags
        /// </summary>
        /// <param name="lodID"></param>
        /// <returns>Returns if initialization is successful</returns>
        public bool TryInitializeTags(int lodID)
        {
            if (meshData != null && (lodID < meshData.Count))
            {
                return meshData[lodID].InitTags();
            }
            else
                return false;
        }
        /// <summary>
        /// This function returns tags in a mesh.
        /// If you want to assign specific tag to specific face or range of faces, you need to modify them first, and call InitializeMeshData() function
        /// </summary>
        /// <param name="lodID">Lod id (start from zero)</param>
        /// <returns></returns>
        public List<int> GetTags(int lodID)
        {
            if (meshData != null && meshData.Count > lodID)
            {
                // Returns the slot's live list, not a copy, so edits change the stored tags.
                return MeshData[lodID].tags;
            }
            else
                return null;
        }
        /// <summary>
        /// This function Clears Tags in a specific lod element
        /// </summary>
        /// <param name="lodID">Lod id (start from zero)</param>
        /// <returns></returns>
        public bool ClearTags(int lodID)
        {
            if (meshData != null && meshData.Count > lodID)
            {
                return meshData[lodID].ClearTags();
            }
            else
                return false;
        }
        /// <summary>
        /// Makes sure each lod cull distance is not smaller than the previous one.
        /// </summary>
        void CheckElements()
        {
            // Each slot is compared with the previous one after that one was adjusted, so raises
            // cascade. Example: 50, 30, 40 becomes 50, 60, 70.
            for (int i = 0; i < meshData.Count; i++)
            {
                if (i > 0)
                {
                    if (meshData[i].cullDist < meshData[i - 1].cullDist)
                    {
                        meshData[i].cullDist = meshData[i - 1].cullDist + 10f;
                    }
                }
            }
        }
        /// <summary>
        /// Function to Set the shared state of the Asset.
        /// This state is used to show on in the inspector if this object is shared or is it within another LOD object
        /// </summary>
        /// <param name="state"></param>
        public void SetIsShared(bool state)
        {
            mIsSharedAsseet = state;
        }
        /// <summary>
        /// Is this Asset a shared asset ?
        /// </summary>
        public bool IsShared { get { return mIsSharedAsseet; } }
        /// <summary>
        /// Returns all the mesh data of each lof of the asset
        /// </summary>
        public List<DRCMD> MeshData { get { return meshData; } }
        
        /// <summary>
        /// Returns if the data is valid or is set up properly.
        /// </summary>
        public bool IsReady { get { return isReady; } }

        #endregion
    }

    /// <summary>
    /// This is the serialized class which contains the data for the specific lod element.
    /// </summary>
    [Serializable]
    public class DRCMD
    {
        #region NativeDataContainers
        /// <summary>
        /// Native copies of the raycast mesh for jobs. They are valid only between
        /// AllocateNativeContainers and Dispose.
        /// </summary>
        [SerializeField] public Unity.Collections.NativeArray<Unity.Mathematics.float3> vertsNative;
        [SerializeField] public Unity.Collections.NativeArray<int> trisNative;
        [SerializeField] public Unity.Collections.NativeArray<int> tagsNative;

        [HideInInspector] public Unity.Collections.NativeArray<Unity.Mathematics.float4x4> bindPosesNative;
        [HideInInspector] public Unity.Collections.NativeArray<BoneWeight> boneWeightsNative;
        #endregion
        [SerializeField] public Mesh meshV;
        /// <summary>
        /// meshI supplies triangles, vertices, UVs and skinning data; meshV is only checked for
        /// null here.
        /// </summary>
        [SerializeField] public Mesh meshI;
        /// <summary>
        /// Mesh triangles
        /// </summary>
        [SerializeField] public int[] tris;
        /// <summary>
        /// Mesh vertices. Gives the vertex position in the local space of the origin object.
        /// </summary>
        [SerializeField] public Vector3[] verts;
        /// <summary>
        /// Mesh uvs.
        /// </summary>
        [SerializeField] public Vector2[] uvs;

        /// <summary>
        /// Mesh tags. 
        /// Used to be called with DRCS_Config for the ComputeBuffers for the shader version.
        /// This is not needed for the Jobs System uses, but may be needed for other scripts hence it is still in this script.
        /// </summary>
        [SerializeField] public List<int> tags;
        [SerializeField] public Matrix4x4[] bindposes;
        [SerializeField] public BoneWeight[] boneWeights;
        [SerializeField] public bool hasUVs = false;
        [SerializeField] public bool usingTags = false;
        [SerializeField] public bool isValid = false;
        /// <summary>
        /// Not serialized, so it reads false after the asset is reloaded until
        /// AllocateNativeContainers runs again.
        /// </summary>
        public bool nativeContainersAllocated { private set; get; } = false;
        [SerializeField] public int lodID = 0;
        [SerializeField] public int boundTestOnly = 0;
        [SerializeField] public float cullDist = 10f;
        [SerializeField] public bool isSkinnedMesh = false;
        [SerializeField] public bool usesBlendShapes = false;
        public DRCMD() { }
        public DRCMD(int _lodID)
        {
            lodID = _lodID;
        }
        public DRCMD(int _lodID, float _dist)
        {
            lodID = _lodID;
            cullDist = _dist;
        }
        /// <summary>
        /// The same mesh serves as both the display mesh and the raycast mesh.
        /// </summary>
        public DRCMD(int _lodID, Mesh _mesh, float _dist)
        {
            lodID = _lodID;
            meshV = _mesh;
            meshI = _mesh;
            cullDist = _dist;
        }
        public DRCMD(int _lodID, Mesh displayMesh, Mesh _meshI, float _dist)
        {
            lodID = _lodID;
            meshV = displayMesh;
            meshI = _meshI;
            cullDist = _dist;
        }
        // Allocate NativeContainers
        public void AllocateNativeContainers()
        {
            // Dispose of allocated data first!
            Dispose();
            try
            {

                // Allocate or clear lists with persistent allocator if valid
                if (isValid && !nativeContainersAllocated || !vertsNative.IsCreated || !trisNative.IsCreated || vertsNative.Length == 0 || trisNative.Length == 0)
                {
                    // Create triangles native buffer
                    if (trisNative.IsCreated)
                        trisNative.Dispose();
                    // meshI.triangles returns a fresh copy on each access in Unity, so this reads
                    // the index array twice.
                    trisNative = new Unity.Collections.NativeArray<int>(meshI.triangles.Length, Unity.Collections.Allocator.Persistent);
                    trisNative.CopyFromFast(meshI.triangles);
                    // Create vertices native buffer
                    if (vertsNative.IsCreated)
                        vertsNative.Dispose();
                    // The length comes from meshI.vertexCount but the data comes from verts.
                    // InitializeMeshDataSlot must have refreshed verts from the same meshI, or the
                    // sizes disagree.
                    vertsNative = new Unity.Collections.NativeArray<Unity.Mathematics.float3>(meshI.vertexCount, Unity.Collections.Allocator.Persistent);
                    vertsNative.CopyFromFast(verts);

                    // Create tags native buffer if valid
                    if (usingTags && tags != null)
                    {
                        if (tagsNative.IsCreated)
                            tagsNative.Dispose();
                        // One tag per triangle is expected, as checked by CheckTags.
                        tagsNative = new Unity.Collections.NativeArray<int>(tags.Count, Unity.Collections.Allocator.Persistent);
                        tagsNative.CopyFromFast(tags.ToArray());
                    }
                    else
                    {
                        // Create empty tags native buffer
                        tagsNative = new Unity.Collections.NativeArray<int>(0, Unity.Collections.Allocator.Persistent);
                    }
                    if (bindposes != null && bindposes.Length > 0)
                    {
                        if (bindPosesNative.IsCreated)
                            bindPosesNative.Dispose();
                        bindPosesNative = new Unity.Collections.NativeArray<Unity.Mathematics.float4x4>(bindposes.Length, Unity.Collections.Allocator.Persistent);
                        bindPosesNative.CopyFromFast(bindposes);
                    }
                    else
                    {
                        // Non-skinned slots get zero-length bind pose and bone weight buffers,
                        // created for the same reason as the empty tag buffer.
                        bindPosesNative = new Unity.Collections.NativeArray<Unity.Mathematics.float4x4>(0, Unity.Collections.Allocator.Persistent);
                    }
                    if (boneWeights != null && boneWeights.Length > 0)
                    {
                        if (boneWeightsNative.IsCreated)
                            boneWeightsNative.Dispose();
                        boneWeightsNative = new Unity.Collections.NativeArray<BoneWeight>(boneWeights.Length, Unity.Collections.Allocator.Persistent);
                        boneWeightsNative.CopyFromFast(boneWeights);
                    }
                    else
                    {
                        boneWeightsNative = new Unity.Collections.NativeArray<BoneWeight>(0, Unity.Collections.Allocator.Persistent);
                    }
                    // Re-initialize validation elements
                    nativeContainersAllocated = true;
                }
            }
            catch (Exception e)
            {
                // Buffers created before the failure stay allocated until the next Dispose.
                Debug.LogError($"Failed to Allocate Native Containers:\n{e}");
                nativeContainersAllocated = false;
            }
        }
        // Dispose function
        public void Dispose()
        {
            if (trisNative.IsCreated)
                trisNative.Dispose();
            if (vertsNative.IsCreated)
                vertsNative.Dispose();
            if (tagsNative.IsCreated)
                tagsNative.Dispose();

            if (bindPosesNative.IsCreated)
                bindPosesNative.Dispose();
            if (boneWeightsNative.IsCreated)
                boneWeightsNative.Dispose();
            // Re-initialize validation elements
            nativeContainersAllocated = false;
        }

        #region Tag Management
        /// <summary>
        /// function to check that if tags are valid or exists
        /// </summary>
        /// <returns></returns>
        public bool CheckTags()
        {
            // Valid means one tag per triangle. tris holds three indices per triangle, so 36
            // indices need 12 tags.
            if (tags == null)
                return false;
            if (tags.Count == 0)
                return false;
            if (tris == null || tris.Length == 0)
                return false;
            if (tags.Count != tris.Length / 3)
                return false;
            return true;
        }

        /// <summary>
        /// Function to initialize the mesh data slot. This function is used to initialize the mesh data and validate the mesh data. called when we call TryInitializeMeshData() function from DRCMO
        /// </summary>
        /// <returns></returns>
        public  bool InitializeMeshDataSlot()
        {
            isValid = true;
            // Resets isValid first, so each failure path below leaves the slot marked invalid.
            if (meshV == null || meshI == null)
            {
                Debug.Log("Some of the mesh slots is empty. Please load a mesh !");
                return isValid = false;
            }

            tris = meshI.triangles;
            if (tris == null)
                return isValid = false;
            verts = meshI.vertices;
            if (verts == null)
                return isValid = false;
            uvs = meshI.uv;
            // Unity returns an empty UV array for a mesh without UVs, which also makes hasUVs
            // false.
            if (uvs == null || uvs.Length != verts.Length)
            {
                hasUVs = false;
            }
            else
                hasUVs = true;
            // Eesure that we have both bone weights and bind poses available
            isSkinnedMesh = meshI.boneWeights != null && meshI.boneWeights.Length == meshI.vertexCount && meshI.bindposes != null && meshI.bindposes.Length > 0;
            if (isSkinnedMesh)
            {
                bindposes = meshI.bindposes;
                boneWeights = meshI.boneWeights;
            }
            // We also want to check for morph shapes
            usesBlendShapes = meshI.blendShapeCount > 0;
            return isValid;
        }

        /// <summary>
        /// Function to initialize the tags
        /// </summary>
        /// <returns></returns>
        public bool InitTags()
        {
            // Tags need triangles, so InitializeMeshDataSlot must run first.
            if (tris == null || tris.Length == 0)
            {
                usingTags = false;
                return false;
            }
            // A list that already holds one entry per triangle is kept unchanged; only a missing
            // or mis-sized list is replaced.
            if (tags != null && tags.Count == tris.Length / 3)
            {
                usingTags = true;
                return true;
            }
            Debug.Log("Create new tags list");
            // Built from an array so the list holds tris.Length / 3 zero entries; the capacity
            // constructor would leave it empty.
            tags = new List<int>(new int[tris.Length / 3]);
            return usingTags = true;
        }
        /// <summary>
        /// This function sets the tags. Function is called internally by tag editor
        /// </summary>
        /// <param name="_tags"></param>
        public void SetTags(List<int> _tags)
        {
            // tris must already be set. On a count mismatch the existing tags stay as they are,
            // but usingTags is turned off.
            if (_tags.Count != tris.Length / 3)
            {
                Debug.Log("Tags length does not match the triangles length");
                usingTags = false;
                return;
            }
            // Copies the input, so later changes to the caller's list do not reach the slot.
            tags = new List<int>(_tags);
            usingTags = true;
        }
        /// <summary>
        /// This function clears the tags. Function is called internally by tag editor
        /// </summary>
        /// <returns></returns>
        public bool ClearTags()
        {
            // Returns false when there were no tags to clear.
            if (tags != null)
            {
                tags.Clear();
                tags = null;
                usingTags = false;
                return true;
            }
            else return false;
        }
        #endregion

        #region Public Properties
        public bool IsInitialized { get { return isValid; } }
        #endregion
    }

}
