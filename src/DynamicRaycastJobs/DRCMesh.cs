using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.SceneManagement;

using Unity.Collections;
using Unity.Jobs;
using Unity.Burst;
using Unity.Mathematics;

using Debug = UnityEngine.Debug;

namespace DynamicRaycastJobs
{
    /// Class to store dynamic rendered meshes. 
    [Serializable]
    public class DRCMesh : DRCM
    {
        SkinnedMeshRenderer skinRenderer;

        /// <summary>
        /// Receives the BakeMesh result on the bake path. It is created in Start and destroyed in
        /// OnDestroy.
        /// </summary>
        Mesh bakedMesh;
        /// <summary>
        /// Holds the renderer's own mesh while the active LOD mesh is swapped in for baking.
        /// </summary>
        Mesh tempMesh;

        /// <summary>
        /// Null or empty means every query takes the bake path.
        /// </summary>
        Transform[] bones;
        /// <summary>
        /// Managed staging for bone world matrices, the same length as bones, copied into
        /// boneMatricesNative on each deformation.
        /// </summary>
        Matrix4x4[] boneMatrices;
        /// <summary>
        /// Persistent allocation, re-created on each Initialization and disposed in
        /// DisposeNativeContainers.
        /// </summary>
        NativeArray<float4x4> boneMatricesNative;

        /// we store all vertices here transformed, 
        /// to use them in jobs and archive better performance instead 
        /// of using exposed transform methods in Jobs
        NativeArray<float3> vertsTransformed;

        /// <summary>
        /// True when the last TransformVertices baked the mesh, which means vertsTransformed is in
        /// the renderer frame rather than world space.
        /// </summary>
        bool bUnityBake;


        #region Initialization methods

        /// <summary>
        /// Creates a DRC element
        /// </summary>
        /// <param name="renderComponent">The component type of elment(Skinned Mesh Renderer)</param>
        /// <param name="rootTransform">Root transform used to move the element around the scene</param>
        public void Initialize(Renderer renderComponent, Transform rootTransform)
        {
            //is renderer null
            if (renderComponent == null)
            {
                Debug.Log("DRCS.EXCEPTION: Render Component is null");
                return;
            }

            //is root transform null
            if (rootTransform == null)
            {
                Debug.Log("DRCS.EXCEPTION: Root Transform Component is null");
                return;
            }

            //check if render component is supported (Skinned Mesh Component)
            if (renderComponent as SkinnedMeshRenderer)
            {
                // Set before Initialization, which reads both fields.
                this.rootTransform = rootTransform;
                this.renderComponent = renderComponent;

                //initialize our DRC element
                Initialization();
            }
            else
            {
                Debug.LogError("DRCS.EXCEPTION: The Renderer Component is not of type 'Skinned Mesh Renderer'", this.transform);
            }
        }

        /// <summary>
        /// Creates a DRC element. Use this method to add a DRC element to our dynamic raycasting system with LODs enabled and a collection
        /// of meshes
        /// </summary>
        /// <param name="renderComponent">The component type of item(Skinned Mesh Renderer)</param>
        /// <param name="rootTransform">Root transform used to move the item around the scene</param>
        /// <param name="LODMeshesVis">LODs of element(Visible meshes), represents all mesh LOD levels. No LODs? No problem! pass null</param>
        /// <param name="LODMeshesInt">Same as</param>
        /// <param name="LODDistances">Distances at which LODs are rendered</param>
        /// <param name="swapLODMeshes">If set to true LOD mesh data will swap with original mesh data</param>
        /// <param name="lowestLODWhenCulled">If set to true, when culling plane is active, lowest LOD will be used instead of
        /// disabling raycasta</param>
        public void Initialize(Renderer renderComponent, Transform rootTransform, Mesh[] LODMeshesVis, Mesh[] LODMeshesInt, float[] LODDistances,
            bool swapLODMeshes, bool lowestLODWhenCulled)
        {
            //is renderer null
            if (renderComponent == null)
            {
                Debug.Log("DRCS.EXCEPTION: Render Component is null");
                return;
            }

            //is root transform null
            if (rootTransform == null)
            {
                Debug.Log("DRCS.EXCEPTION: Root Transform Component is null");
                return;
            }

            // All three LOD arrays are required and must have equal lengths, one entry per level.
            // A failure only clears Initialized.
            if (LODMeshesVis == null)
            {
                Initialized = false;
                return;
            }
            if (LODMeshesInt == null)
            {
                Initialized = false;
                return;
            }
            if (LODDistances == null)
            {
                Initialized = false;
                return;
            }
            if (LODMeshesVis.Length != LODMeshesInt.Length)
            {
                Initialized = false;
                return;
            }
            if (LODMeshesVis.Length != LODDistances.Length)
            {
                Initialized = false;
                return;
            }
            // A length equal to DRCMaxLODs is rejected too, so at most DRCMaxLODs - 1 levels fit.
            if (LODMeshesVis.Length >= DRCMaxLODs || LODMeshesInt.Length >= DRCMaxLODs ||
                LODDistances.Length >= DRCMaxLODs)
            {
                Debug.LogError("DRCS.EXCEPTION: You are trying to add more LOD levels than supported. You can add up to " +
                    DRCMaxLODs + " levels!", this.transform);
                return;
            }

            //check if render component is supported (Skinned Mesh Component)
            if (renderComponent as SkinnedMeshRenderer)
            {
                this.renderComponent = renderComponent;
                this.rootTransform = rootTransform;

                //if everything is set use LODs
                useLODs = true;

                //assign lod geometry if any
                CreateMeshDataInternalEmpty(ObjectType.SkinnedMesh);

                //populate our mesh object
                for (int i = 0; i < LODMeshesVis.Length; i++)
                {
                    // Index i of each array describes the same LOD level.
                    MeshData.Add(i, LODMeshesVis[i], LODMeshesInt[i], LODDistances[i]);
                }

                MeshData.TryInitializeMeshData();

                //create our culling and lod object
                if (cullObject == null)
                {
                    // The cull object is created once and reused by later initializations. Its
                    // flags are overwritten on every call.
                    cullObject = new DRCLOD(this, MeshData, Camera.main);
                }

                cullObject.swapLODMeshes = swapLODMeshes;
                cullObject.lowestLODWhenIsCulled = lowestLODWhenCulled;

                //initialize our DRC element
                Initialization();

            }
            else
            {
                Debug.LogError("DRCS.EXCEPTION: The Renderer Component is not of type 'Skinned Mesh Renderer'", this.transform);
            }
        }

        /// <summary>
        /// Creates a DRC element from a DRC Mesh object. Use this if you cache meshes or already have a DRC Mesh object
        /// </summary>
        /// <param name="renderComponent">The Component of element(Skinned Mesh Renderer)</param>
        /// <param name="rootTransform">Root transform used to move the element around the scene</param>
        /// <param name="_meshObject">DRC Mesh object which stores mesh data</param>
        /// <param name="useLODs">Defines if LODs should be used in our DRC Element</param>
        /// <param name="swapLODMeshes">If set to true LOD mesh data will swap with original mesh data</param>
        /// <param name="lowestLODWhenCulled">If set to true, when culling plane is active, lowest LOD will be used instead of
        /// disabling raycasting</param>
        public void Initialize(Renderer renderComponent, Transform rootTransform, DRCMO _meshObject, bool useLODs, bool swapLODMeshes,
            bool lowestLODWhenCulled)
        {
            //is renderer null
            if (renderComponent == null)
            {
                Debug.Log("DRCS.EXCEPTION: Render Component is null");
                return;
            }

            //is root transform null
            if (rootTransform == null)
            {
                Debug.Log("DRCS.EXCEPTION: Root Transform Component is null");
                return;
            }

            if (_meshObject == null)
            {
                Debug.Log("DRCS.EXCEPTION: Mesh Data Object is null");
                return;
            }

            if (renderComponent as SkinnedMeshRenderer)
            {
                this.renderComponent = renderComponent;
                this.rootTransform = rootTransform;
                this.useLODs = useLODs;

                MeshData = _meshObject;

                if (!MeshData.IsReady)
                {
                    Debug.LogError("DRCS.ERROR: A valid Mesh Data Object is required !");
                    return;
                }

                if (MeshData.MeshData == null || MeshData.MeshData.Count == 0)
                {
                    Debug.LogError("DRCS.ERROR: The Mesh Data Object is not initialized or has no any meshes loaded !");
                    return;
                }

                //if everything is set use LODs
                this.useLODs = useLODs;

                // The cull object is only needed with LODs. Without it the first mesh entry stays
                // active.
                if (useLODs)
                {
                    if (cullObject == null)
                    {
                        cullObject = new DRCLOD(this, MeshData, Camera.main);
                    }

                    cullObject.swapLODMeshes = swapLODMeshes;
                    cullObject.lowestLODWhenIsCulled = lowestLODWhenCulled;
                }

                //initialize our item
                Initialization();
            }
            else
            {
                Debug.LogError("DRCS.EXCEPTION: The Renderer Component is not of type 'Skinned Mesh Renderer'", this.transform);
            }
        }

        /// <summary>
        /// Initializes our object memory and verifies if all is set correctly. Must be (always) called in Initialize step!
        /// </summary>
        void Initialization()
        {
            // Set first, so the type is correct even when a later check fails.
            objectType = ObjectType.SkinnedMesh;

            //check if all elements are existing
            if (renderComponent == null || rootTransform == null)
            {
                Debug.LogError("DRCS.EXCEPTION: 'SkinnedMeshRenderer' or 'RootTransform' component is missing!", this.transform);
                return;
            }

            //check the render component type. must be skin mesh renderer
            if (renderComponent as SkinnedMeshRenderer)
            {
                //get our skin renderer type
                skinRenderer = renderComponent as SkinnedMeshRenderer;

                //is the current skin renderer mesh null
                if (!skinRenderer.sharedMesh)
                {
                    Debug.LogError("DRCS.EXCEPTION: Skinned mesh renderer has no mesh!", this.transform);
                    return;
                }
            }
            else
            {
                Debug.LogError("DRCS.EXCEPTION: The Renderer Component is not of type 'SkinnedMeshRenderer'", this.transform);
                return;
            }

            //get our references
            if (skinRenderer.bones != null && skinRenderer.bones.Length > 0)
            {
                bones = skinRenderer.bones;
                // Sized to bones so both copies line up index for index.
                boneMatrices = new Matrix4x4[bones.Length];

                // Initialization can run more than once (from Initialize and Start). The old
                // persistent array is disposed before it is replaced so it doesn't leak.
                if (boneMatricesNative.IsCreated)
                {
                    boneMatricesNative.Dispose();
                }

                boneMatricesNative = new NativeArray<float4x4>(bones.Length, Allocator.Persistent);
            }

            if (originalMesh == null)
            {
                //do not clone mesh. we need its memory location
                originalMesh = skinRenderer.sharedMesh;
            }

            //check if mesh data is assigned
            if (meshObject != null)
            {
                if (!meshObject.IsReady)
                {
                    //if mesh data object is not ready try to initialize it
                    if (!meshObject.TryInitializeMeshData())
                    {
                        Debug.Log("DRCS.EXCEPTION: Mesh data object not Initialized. Check for missing meshes in all slots !");
                        return;
                    }
                }
            }
            else
            {
                //creates internally default mesh object
                CreateMeshDataInternal();

                //check if internal object were populated
                if (meshObject.MeshData.Count >= 0)
                {
                    //try to initialize it
                    if (!meshObject.TryInitializeMeshData())
                    {
                        Debug.Log("DRCS.EXCEPTION: Internal mesh data object not created. Skinned Mesh Renderer is probably missing a mesh!");
                        return;
                    }

                    meshObject.SetIsShared(false);
                }
            }

            // An empty mesh data object leaves the element uninitialized.
            if (meshObject.MeshData.Count == 0)     //failsafe
                return;

            //load all meshes
            meshObject.Load();

            //create our transform vertices container
            int biggestVertCount = 0;
            // Sized to the largest vertex count of all mesh entries, so switching LOD needs no
            // reallocation. Example: entries with 12000, 6000 and 1500 vertices allocate 12000
            // float3s, which is 144000 bytes.
            for (int i = 0; i < meshObject.MeshData.Count; i++)
            {
                int vc = meshObject.MeshData[i].meshI.vertexCount;

                if (vc > biggestVertCount)
                {
                    biggestVertCount = vc;
                }
            }

            vertsTransformed = new NativeArray<float3>(biggestVertCount, Allocator.Persistent);

            //set our first element in our mesh object as active by default
            ActiveMeshData = meshObject.MeshData[0];

            // The first entry is the default active mesh.
            if (!ActiveMeshData.IsInitialized)
            {
                Debug.LogError("DRCS.Error: Object not initialized! Check for missing elements! ");
                Initialized = false;
                return;
            }

            if (useLODs)
            {
                // With LODs, the LOD state is brought up to date first. A false result returns
                // before Initialized is set.
                if (!UpdateFull())
                {
                    Debug.Log("DRCS.ERROR: Something's not correct with the mesh data! ");
                    return;
                }

                StartCoroutine("update");
            }

            //create our object memory which stores temporary native containers for jobs
            oM = new ObjectMemory();

            // Reached only when every step above succeeded.
            Initialized = true;
        }

        /// <summary>
        /// Adds our DRC object to our Dynamic Raycasting System. Must be called in unity's start()
        /// </summary>
        void Start()
        {
            // Initialize may already have run from code. Otherwise initialization uses the
            // serialized fields.
            if (!Initialized)
            {
                Initialization();
            }

            if (Initialized)
            {
                // Only successfully initialized objects are registered with DRCS.
                DRCS.Add(this);
            }

            bakedMesh = new Mesh();
            // The mesh is rewritten by every baked query.
            bakedMesh.MarkDynamic();
        }

        /// <summary>
        /// Destroy our DRC object
        /// </summary>
        public override void OnDestroy()
        {
            if (bakedMesh != null)
            {
                // Meshes created from script are not freed with the GameObject, so it is destroyed
                // here.
                Destroy(bakedMesh);
            }

            base.OnDestroy();

            // Native containers are disposed after the base cleanup has run.
            DisposeNativeContainers();
        }

        /// <summary>
        /// Disposes all native containers
        /// </summary>
        void DisposeNativeContainers()
        {
            if (boneMatricesNative.IsCreated)
            {
                boneMatricesNative.Dispose();
            }

            if (vertsTransformed.IsCreated)
            {
                vertsTransformed.Dispose();
            }
        }

        /// <summary>
        /// Transforms local mesh space vertices from local to world space, so it matches our mesh world 
        /// space.
        /// </summary>
        void TransformVertices()
        {
            // The bone path only handles bind poses and four weights per vertex, with no blend
            // shape data. Meshes with blend shapes, or renderers without bones, therefore take the
            // bake path.
            if (bones != null && bones.Length > 0 && !ActiveMeshData.usesBlendShapes)
            {
                //get our all bones matrices
                for (int i = 0; i < bones.Length; i++)
                {
                    // Transforms can't be read inside jobs, so the matrices are gathered on the
                    // main thread.
                    boneMatrices[i] = bones[i].localToWorldMatrix;
                }

                //copy our bone matrices to our native container
                boneMatricesNative.CopyFromFast(boneMatrices);

                //transform our vertices
                var job = new TransformMesh
                {
                    bones = boneMatricesNative,
                    bindPoses = ActiveMeshData.bindPosesNative,
                    boneWeights = ActiveMeshData.boneWeightsNative,
                    verts = ActiveMeshData.vertsNative,
                    vertsTransformed = vertsTransformed,
                };

                //schedule and additionally complete the job. We don't Schedule it in another job because
                //we want it as fast as possible.
                var handle = job.Schedule(ActiveMeshData.vertsNative.Length, 64);
                handle.Complete();

                // With bones, the vertices in vertsTransformed are in world space, so queries use
                // world rays and points directly.
                bUnityBake = false;
            }
            else
            {
                //bake our skinned mesh on raycast to get the latest deformation.
                tempMesh = skinRenderer.sharedMesh;

                // The renderer's mesh is swapped to the active LOD mesh only for the bake. It must
                // be restored right after BakeMesh, or the renderer keeps drawing the LOD mesh.
                skinRenderer.sharedMesh = ActiveMeshData.meshI;
                skinRenderer.BakeMesh(bakedMesh);
                skinRenderer.sharedMesh = tempMesh;

                // The buffer only ever grows, never shrinks. Entries past the active mesh's vertex
                // count stay from earlier fills, but the triangles only index the active mesh's
                // own vertices.
                if (bakedMesh.vertexCount > vertsTransformed.Length)
                {
                    vertsTransformed.Dispose();
                    vertsTransformed = new NativeArray<float3>(bakedMesh.vertexCount, Allocator.Persistent);
                }

                // Mesh.vertices returns a new managed array on each call, so every baked query
                // allocates.
                vertsTransformed.CopyFromFast(bakedMesh.vertices);

                // Baked vertices are in the renderer's local frame. Queries move rays and points
                // in with objectMatrix (position and rotation, scale one) and move the results
                // back out.
                bUnityBake = true;
            }

            //if we haven't reset our transform restore it
            if (bTransformed)
            {
                // Coroutines can't start on an inactive object, so in that case the
                // cached-vertices flag is cleared directly and the next query deforms again.
                if (IsActiveAndEnabled)
                {
                    // The reset coroutine is only started while isUpdating is false.
                    if (!isUpdating)
                    {
                        StartCoroutine("ResetTransform");
                    }
                }
                else
                {
                    bTransformed = false;
                }
            }
        }

        #endregion
        
        /// <summary>
        /// Performs a raycast on mesh. Fastest of all methods. Neither hit info nor collisions are not evaluated. Raycast tag is not evaluated.
        /// </summary>
        /// <param name="_ray">Ray to cast</param>
        /// <param name="distance">Distance of ray</param>
        /// <returns></returns>
        public sealed override bool RayCastFast(DRCRay _ray, float distance)
        {
            // Excluded or inactive objects never report a hit.
            if (excludeFromSystem || !IsActiveAndEnabled)
                return false;

            // oM is per-object scratch state reset for every query.
            oM.Clear();

            //do AABB testing if it's enabled 
            if (TestAABB)
            {
                // The box test uses the world-space renderer bounds and the untransformed ray, so
                // it runs before any deformation work and can skip it.
                oM.aabbDist = float.MaxValue;
                oM.unityRay.origin = _ray.origin;
                oM.unityRay.direction = _ray.direction;

                if (!skinRenderer.bounds.IntersectRay(oM.unityRay, out oM.aabbDist))
                {
                    //we missed
                    return false;
                }

                // The distance limit is enforced only here. The triangle job gets no distance, so
                // with TestAABB off any hit along the ray counts.
                if (oM.aabbDist > distance)
                {
                    //we are oustide desired distance
                    return false;
                }
            }

            // With bTransformOnce, vertices are deformed by the first query and reused until the
            // reset clears bTransformed. Otherwise every query deforms again.
            if (bTransformOnce)
            {
                if (!bTransformed)
                {
                    // The flag is set before TransformVertices because TransformVertices reads it
                    // at its end to schedule the reset. Setting it afterwards would leave the
                    // cached vertices without a reset.
                    bTransformed = true;

                    //transform our vertices before doing the raycast job
                    TransformVertices();
                }
            }
            else
            {
                TransformVertices();
            }

            oM.ray = _ray;

            // On the bake path, the ray is moved into the renderer's position/rotation frame to
            // match the baked vertices. The direction is normalized again after the move.
            if (bUnityBake)
            {
                oM.objectMatrix = Matrix4x4.TRS(skinRenderer.transform.position, skinRenderer.transform.rotation, Vector3.one);

                oM.ray.origin = oM.objectMatrix.inverse.MultiplyPoint3x4(oM.ray.origin);
                oM.ray.direction = oM.objectMatrix.inverse.MultiplyVector(oM.ray.direction).normalized;
            }

            //create our result native container used in non allocating raycast job
            NativeArray<int> result = new NativeArray<int>(1, Allocator.TempJob);

            //create our job and schedule it
            var job = new RayCastFastJob
            {
                ray = oM.ray,
                verts = vertsTransformed,
                tris = ActiveMeshData.trisNative,
                result = result,
            };

            var handle = job.Schedule();

            //wait for job to complete
            handle.Complete();

            //once we got result, we transfer it to our wrapper
            var hit = result[0] == 1 ? true : false;

            if (result.IsCreated)
            {
                result.Dispose();
            }

            //return our result
            return hit;
        }

        /// <summary>
        /// Performs a raycast on dynamic mesh and reports back on hit information
        /// </summary>
        /// <param name="_ray">Ray to cast</param>
        /// <param name="distance">Distance of ray</param>
        /// <param name="hitInfo">Hit information to process</param>
        public sealed override bool RayCast(DRCRay _ray, float distance, ref DRCHitInfo hitInfo)
        {
            if (excludeFromSystem || !IsActiveAndEnabled)
                return false;

            oM.Clear();

            //do AABB testing if it's enabled 
            if (TestAABB)
            {
                oM.aabbDist = float.MaxValue;
                oM.unityRay.origin = _ray.origin;
                oM.unityRay.direction = _ray.direction;

                if (!skinRenderer.bounds.IntersectRay(oM.unityRay, out oM.aabbDist))
                {
                    //we missed
                    return false;
                }

                if(oM.aabbDist > distance)
                {
                    //we are outside desired distance
                    return false;
                }
            }

            if (bTransformOnce)
            {
                if (!bTransformed)
                {
                    bTransformed = true;

                    //transform our vertices before doing the raycast job
                    TransformVertices();
                }
            }
            else
            {
                TransformVertices();
            }

            oM.ray = _ray;
            
            //get our hit info so we can write in it and turn it to global
            hitInfo = oM.hitInfo;

            hitInfo.Clear();

            if (bUnityBake)
            {
                //rotate our node vertices first
                oM.objectMatrix = Matrix4x4.TRS(skinRenderer.transform.position, skinRenderer.transform.rotation, Vector3.one);

                oM.ray.origin = oM.objectMatrix.inverse.MultiplyPoint3x4(oM.ray.origin);
                oM.ray.direction = oM.objectMatrix.inverse.MultiplyVector(oM.ray.direction).normalized;
            }

            //create our hit info native container
            NativeArray<DRCHitInfoJob> hitInfos = new NativeArray<DRCHitInfoJob>(1, Allocator.TempJob);

            //create our job and schedule it
            var job = new RayCastJob
            {
                hitInfo = hitInfos,
                ray = oM.ray,
                verts = vertsTransformed,
                tris = ActiveMeshData.trisNative,
                tags = ActiveMeshData.tagsNative,
                IsUsingTags = ActiveMeshData.usingTags,
            };

            var handle = job.Schedule();

            //wait for job to complete
            handle.Complete();

            //restore our world space hit point
            oM.hitInfo.Clear();

            //check if we hit something
            if (hitInfos[0].hitDistance < float.MaxValue)
            {
                //hit something so return our hit struct
                if (bUnityBake)
                {
                    // The hit is mapped back to world space. The distance is measured between
                    // world points, with the local ray origin mapped back out as well.
                    oM.I = oM.objectMatrix.MultiplyPoint3x4(hitInfos[0].hitPoint);

                    oM.hitDistance = Vector3.Distance(oM.I, oM.objectMatrix.MultiplyPoint3x4(oM.ray.origin));

                    oM.n = (oM.objectMatrix.transpose.inverse.MultiplyPoint3x4(hitInfos[0].hitNormal)).normalized;
                }
                else
                {
                    oM.I = hitInfos[0].hitPoint;
                    // Bone-path vertices are already in world space, so the hit point needs no
                    // mapping.
                    oM.hitDistance = math.distance(oM.I, oM.ray.origin);

                    oM.n = math.normalize(hitInfos[0].hitNormal);
                }

                oM.hitInfo.barycentricCoordinate = hitInfos[0].barycentricCoordinate;

                // Barycentric weights x, y and z belong to the corners at tris[offset],
                // tris[offset+1] and tris[offset+2]. Example: weights (0.2,0.3,0.5) on corner UVs
                // (0,0), (1,0) and (0,1) give (0.3,0.5). Without UVs the result is zero.
                oM.hitInfo.textureCoordinates = ActiveMeshData.hasUVs ? ActiveMeshData.uvs[ActiveMeshData.tris[hitInfos[0].triangleIndex]] * hitInfos[0].barycentricCoordinate.x +
                    ActiveMeshData.uvs[ActiveMeshData.tris[hitInfos[0].triangleIndex + 1]] * hitInfos[0].barycentricCoordinate.y +
                    ActiveMeshData.uvs[ActiveMeshData.tris[hitInfos[0].triangleIndex + 2]] * hitInfos[0].barycentricCoordinate.z : Vector2.zero;

                oM.hitInfo.hitObject = rootTransform.gameObject;
                oM.hitInfo.hitObjectRenderer = this.renderComponent as SkinnedMeshRenderer;
                oM.hitInfo.hitPoint = oM.I;
                oM.hitInfo.hitNormal = oM.n;
                oM.hitInfo.hitDistance = oM.hitDistance;

                // The job reports the offset of the triangle's first index in tris, always a
                // multiple of three. Dividing gives the triangle number; example: offset 27 is
                // triangle 9.
                oM.hitInfo.triangleIndex = (hitInfos[0].triangleIndex / 3);


                //assign tag
                oM.hitInfo.drcTag = IsUsingTags ? DRCS.GetTag(TrianglesTags[hitInfo.triangleIndex]) : "default";

                //get lod index
                oM.hitInfo.lodHit = activeLODID;

                //get our element type
                oM.hitInfo.hitObjectType = objectType;

                //get our mesh renderer object. against confusion we can have mesh filter with child mesh renderer. but we don't using it in this case
                oM.hitInfo.drcmObject = this;
            }

            //prepare for output
            hitInfo = oM.hitInfo;

            //dispose
            if (hitInfos.IsCreated)
            {
                hitInfos.Dispose();
            }

            //return our result
            return oM.hitInfo.hitDistance < float.MaxValue;
        }

        /// <summary>
        /// Sweeps a sphere of the given radius from oldPosition to currentPosition against the
        /// active mesh triangles and reports the nearest contact. Returns false when excluded,
        /// inactive or nothing is touched.
        /// </summary>
        public sealed override bool SphereCast(float radius, Vector3 oldPosition, Vector3 currentPosition, ref DRCHitInfo hitInfo)
        {
            if (excludeFromSystem || !IsActiveAndEnabled)
                return false;

            //do AABB testing if it's enabled 
            if (TestAABB)
            {
                // Bounds are widened by the radius on every axis, so a sphere grazing the box
                // still passes. Example: extents (0.5,1,0.5) with radius 0.2 become (0.7,1.2,0.7).
                var bounds = skinRenderer.bounds;
                var bExtends = bounds.extents;
                bExtends += Vector3.one * radius;
                bounds.extents = bExtends;

                var dist = float.MaxValue;
                var dir = currentPosition - oldPosition;

                if (!bounds.IntersectRay(new Ray(oldPosition, dir.normalized), out dist))
                {
                    //we missed
                    return false;
                }

                // An entry farther than the segment length means the sphere can't reach the box
                // during this move.
                if (dist > dir.magnitude)
                {
                    //we are oustide desired distance
                    return false;
                }
            }


            if (bTransformOnce)
            {
                if (!bTransformed)
                {
                    bTransformed = true;

                    //transform our vertices before doing the raycast job
                    TransformVertices();
                }
            }
            else
            {
                TransformVertices();
            }
            
            float3 localOldPos;
            float3 localCurPos;

            if (bUnityBake)
            {
                oM.objectMatrix = Matrix4x4.TRS(skinRenderer.transform.position, skinRenderer.transform.rotation, Vector3.one);
                // objectMatrix has scale one, so the radius needs no conversion into the renderer
                // frame.
                localOldPos = oM.objectMatrix.inverse.MultiplyPoint3x4(oldPosition);
                localCurPos = oM.objectMatrix.inverse.MultiplyPoint3x4(currentPosition);

                UnityEngine.Debug.DrawLine(localOldPos, localCurPos, Color.yellow);
            }
            else
            {
                localOldPos = oldPosition;
                localCurPos = currentPosition;

                UnityEngine.Debug.DrawLine(localOldPos, localCurPos, Color.blue);
            }

            // The list starts empty and the job appends one entry per contact it finds.
            TriLibCore.General.NativeList<DRCHitInfoJob> localHitInfos = (new TriLibCore.General.NativeList<DRCHitInfoJob>(0, Allocator.TempJob));

            //create our job and schedule it
            var job = new SphereCastJob
            {
                verts = vertsTransformed,
                tris = ActiveMeshData.trisNative,
                tags = ActiveMeshData.tagsNative,
                oldPos = localOldPos,
                curPos = localCurPos,
                radius = radius,
                drcHitInfos = localHitInfos,
                IsUsingTags = ActiveMeshData.usingTags,
            };

            var handle = job.Schedule();

            //wait for job to complete
            handle.Complete();

            var bHit = false;

            if (localHitInfos.Count > 0)
            {
                // Index of the nearest contact. Distances are compared by absolute value.
                var lowestDist = 0;
                var nearestDist = float.MaxValue;

                //look for lowest dist
                for (int i = 0; i < localHitInfos.Count; i++)
                {
                    var abs = Mathf.Abs(localHitInfos[i].hitDistance);
                    if (abs < nearestDist)
                    {
                        nearestDist = abs;
                        lowestDist = i;
                    }
                }

                // An entry at float.MaxValue holds no contact.
                if (localHitInfos[lowestDist].hitDistance < float.MaxValue)
                {
                    hitInfo.hitPoint = localHitInfos[lowestDist].hitPoint;
                    hitInfo.hitNormal = localHitInfos[lowestDist].hitNormal;

                    if (bUnityBake)
                    {
                        //apply transformation
                        hitInfo.hitPoint = oM.objectMatrix.MultiplyPoint3x4(localHitInfos[lowestDist].hitPoint);
                        hitInfo.hitNormal = math.normalize((float3)oM.objectMatrix.transpose.inverse.MultiplyPoint3x4(localHitInfos[lowestDist].hitNormal));
                    }

                    hitInfo.hitObject = rootTransform.gameObject;
                    hitInfo.hitObjectRenderer = skinRenderer;
                    // Offset into tris divided by three, as in RayCast.
                    hitInfo.triangleIndex = (localHitInfos[lowestDist].triangleIndex / 3);

                    //assign tag
                    hitInfo.drcTag = IsUsingTags ? DRCS.GetTag(TrianglesTags[hitInfo.triangleIndex]) : "default";

                    //get lod index
                    hitInfo.lodHit = activeLODID;

                    //get our element type
                    hitInfo.hitObjectType = objectType;
                    // The distance comes from the job unchanged. On the bake path the transform is
                    // rigid (scale one), so the local distance equals the world distance.
                    hitInfo.hitDistance = localHitInfos[lowestDist].hitDistance;
                    hitInfo.drcmObject = this;

                    hitInfo.barycentricCoordinate = localHitInfos[lowestDist].barycentricCoordinate;

                    hitInfo.textureCoordinates = ActiveMeshData.hasUVs ? ActiveMeshData.uvs[ActiveMeshData.tris[hitInfo.triangleIndex * 3]] * hitInfo.barycentricCoordinate.x +
                        ActiveMeshData.uvs[ActiveMeshData.tris[hitInfo.triangleIndex * 3 + 1]] * hitInfo.barycentricCoordinate.y +
                        ActiveMeshData.uvs[ActiveMeshData.tris[hitInfo.triangleIndex * 3 + 2]] * hitInfo.barycentricCoordinate.z : Vector2.zero;

                    bHit = true;
                }
            }

            //dispose
            if (localHitInfos.NativeArray.IsCreated)
            {
                localHitInfos.Dispose();
            }

            //return our result
            return bHit;
        }

        /// <summary>
        /// Performs a overlap sphere on our DRC object
        /// </summary>
        /// <param name="sphereCenter">Center of sphere</param>
        /// <param name="sphereRadius">Radius of sphere</param>
        /// <param name="overlappedObjects">Objects list where we should add ourself if we're overlapping</param>
        /// <param name="includeExcludedObjects">Should we include excluded objects</param>
        /// <param name="testTriangleMesh"></param>
        public sealed override void OverlapSphere(Vector3 sphereCenter, float sphereRadius, ref List<DRCM> overlappedObjects,
            bool includeExcludedObjects, bool testTriangleMesh)
        {
            if (!IsActiveAndEnabled)
                return;

            if (!includeExcludedObjects && excludeFromSystem)
                return;

            //AABB sphere overlap test
            float sqDist = sphereRadius * sphereRadius;

            Vector3 boundsMin = renderComponent.bounds.min;
            Vector3 boundsMax = renderComponent.bounds.max;

            if ((Vector3.Min(Vector3.Max(sphereCenter, boundsMin), boundsMax) - sphereCenter).sqrMagnitude <= sqDist)
            {
                //if aabb test is positive we can proceed
                if (testTriangleMesh)
                {
                    if (bTransformOnce)
                    {
                        if (!bTransformed)
                        {
                            bTransformed = true;

                            //transform our vertices before doing the raycast job
                            TransformVertices();
                        }
                    }
                    else
                    {
                        TransformVertices();
                    }

                    // Baked vertices are moved to world space in place, because the sphere test
                    // below works in world space.
                    if (bUnityBake)
                    {
                        var worldMat = Matrix4x4.TRS(renderComponent.transform.position, renderComponent.transform.rotation, Vector3.one);

                        //Test our overlap sphere with triangles
                        var worldJob = new TransformVerticesByMatrixJob
                        {
                            matrix = worldMat,
                            vertices = vertsTransformed
                        };

                        var handle = worldJob.Schedule(vertsTransformed.Length, 64);
                        handle.Complete();
                    }

                    // One int, set to 1 when any triangle overlaps.
                    NativeArray<int> result = new NativeArray<int>(1, Allocator.TempJob);

                    var job = new OverlapSphereJob
                    {
                        sphereCenter = sphereCenter,
                        sphereRadius = sphereRadius,
                        tris = ActiveMeshData.trisNative,
                        verts = vertsTransformed,
                        result = result
                    };

                    var handle1 = job.Schedule();
                    handle1.Complete();

                    // Baked vertices are moved back to the renderer frame for later queries.
                    if (bUnityBake)
                    {
                        var localJob = new TransformVerticesByMatrixJob
                        {
                            matrix = Matrix4x4.TRS(renderComponent.transform.position, renderComponent.transform.rotation, Vector3.one).inverse,
                            vertices = vertsTransformed
                        };

                        localJob.Schedule(vertsTransformed.Length, 64).Complete();
                    }

                    //our oration is positive add gameObject to our list
                    if (result[0] == 1)
                    {
                        overlappedObjects.Add(this);
                    }

                    if (result.IsCreated)
                    {
                        result.Dispose();
                    }
                }
                else
                {
                    // Without the triangle test, the box overlap alone counts as a hit.
                    overlappedObjects.Add(this);
                }
            }
        }

        /// <summary>
        /// Performs an overlap box check on our DRC object
        /// </summary>
        /// <param name="obb">Box to test</param>
        /// <param name="boxOrientation">Box orientation</param>
        /// <param name="overlappedObjects">Objects list where we should add ourself if we're overlapping</param>
        /// <param name="includeExcludedObjects">Should we include excluded objects</param>
        /// <param name="testTriangleMesh"></param>
        public sealed override void OverlapBox(ref OBB obb, Quaternion boxOrientation, ref List<DRCM> overlappedObjects,
          bool includeExcludedObjects, bool testTriangleMesh)
        {
            if (!IsActiveAndEnabled)
                return;

            if (!includeExcludedObjects && excludeFromSystem)
                return;

            //check our bounds per rotation first
            OBB range = new OBB(renderComponent.bounds.center, Vector3.right, Vector3.up, Vector3.forward, renderComponent.bounds.extents);

            // Triangles are only tested when the bounds already overlap.
            if (DRCM.OverlapOBBOBB(ref obb, ref range))
            {
                if (testTriangleMesh)
                {
                    if (bTransformOnce)
                    {
                        if (!bTransformed)
                        {
                            bTransformed = true;

                            //transform our vertices before doing the raycast job
                            TransformVertices();
                        }
                    }
                    else
                    {
                        TransformVertices();
                    }

                    //our overlap box orientation in world space
                    Matrix4x4 rot = Matrix4x4.TRS(obb.c, boxOrientation, obb.e * 2);

                    if (bUnityBake)
                    {
                        //apply skinned mesh world position
                        oM.objectMatrix = Matrix4x4.TRS(skinRenderer.transform.position, skinRenderer.transform.rotation, Vector3.one);
                        // Matrix order matters: the right-hand matrix applies first, so vertices
                        // go from the renderer's position/rotation frame to world, then into box
                        // space. Swapping the factors would mix the two frames.
                        rot = rot.inverse * oM.objectMatrix;
                    }
                    else
                    {
                        // Bone-path vertices are already in world space, so only the move into box
                        // space is needed.
                        rot = rot.inverse;
                    }

                    //Test our overlap box with triangles
                    var job = new TransformVerticesByMatrixJob
                    {
                        matrix = rot,
                        vertices = vertsTransformed
                    };

                    var handle = job.Schedule(vertsTransformed.Length, 64);
                    handle.Complete();

                    // One int, set to 1 when any triangle overlaps the box.
                    NativeArray<int> result = new NativeArray<int>(1, Allocator.TempJob);

                    var j = new OverlapBoxJob
                    {
                        verts = vertsTransformed,
                        tris = ActiveMeshData.trisNative,
                        res = result,
                        boxNormals = new NativeArray<float3>(3, Allocator.TempJob),
                        boxVerts = new NativeArray<float3>(8, Allocator.TempJob),
                        triangleEdges = new NativeArray<float3>(3, Allocator.TempJob),
                        triangleVerts = new NativeArray<float3>(3, Allocator.TempJob),
                    };

                    var job1 = j.Schedule();
                    job1.Complete();

                    // Vertices are moved back out of box space for later queries.
                    var restoreJob = new TransformVerticesByMatrixJob
                    {
                        matrix = rot.inverse,
                        vertices = vertsTransformed
                    };

                    restoreJob.Schedule(vertsTransformed.Length, 64).Complete();

                    //our oration is positive add gameObject to our list
                    if (result[0] == 1)
                    {
                        overlappedObjects.Add(this);
                    }

                    if (result.IsCreated)
                    {
                        result.Dispose();
                    }
                }
                else
                {
                    overlappedObjects.Add(this);
                }
            }
        }

        /// <summary>
        /// Checks if skinned mesh can aply bone transform to object
        /// </summary>
        /// <returns></returns>
        public bool CanStickObjectToMesh()
        {
            // Only bone-driven meshes can attach objects to bones. Without bones the mesh is only
            // baked.
            if (bones == null)
                return false;
            if (bones.Length == 0)
                return false;
            return true;
        }

        /// <summary>
        /// Returns transform bone closest to the point. 
        /// </summary>
        /// <param name="triangleID">Triangles ID</param>
        /// <param name="baryCentriCoords">Barycentric coordinates</param>
        /// <param name="bone">Bone to return</param>
        /// <returns></returns>
        public sealed override bool GetClosestBone(int triangleID, Vector3 baryCentriCoords, out Transform bone)
        {
            // The closest bone is searched only among bones, so none means failure.
            if(bones == null)
            {
                bone = null;
                return false;
            }

            if (bones.Length == 0)
            {
                bone = null;
                return false;
            }

            // triangleID is a triangle number, as reported in hitInfo.triangleIndex. Times three
            // gives its offset in tris; example: triangle 9 uses tris[27..29].
            int index = triangleID * 3;
            // These are the undeformed mesh vertices. Deformation is redone on the main thread
            // from live bone transforms, not read from vertsTransformed.
            var triVerts = new Vector3[]
                {
                ActiveMeshData.verts[ActiveMeshData.tris[index]],
                ActiveMeshData.verts[ActiveMeshData.tris[index + 1]],
                ActiveMeshData.verts[ActiveMeshData.tris[index + 2]]
                };

            //list used to store affected weights
            List<int> affectedWeights = new List<int>();

            for (int i = 0; i < triVerts.Length; i++)
            {
                //our transformed vertex
                var tVert = Vector3.zero;

                //get our bone weights
                var boneWeight = ActiveMeshData.boneWeights[ActiveMeshData.tris[index + i]];

                // Weights at or below 0.00001 are skipped. Such bones neither move the vertex nor
                // become candidates for the closest bone.
                if (boneWeight.weight0 > 0.00001f)
                {
                    // The list holds distinct bone indices from the three corners, at most twelve.
                    if(!affectedWeights.Contains(boneWeight.boneIndex0))
                    {
                        affectedWeights.Add(boneWeight.boneIndex0);
                    }

                    //get our mesh from local to world space   
                    tVert += bones[boneWeight.boneIndex0].localToWorldMatrix.MultiplyPoint3x4
                    (ActiveMeshData.bindposes[boneWeight.boneIndex0].MultiplyPoint3x4(triVerts[i])) * boneWeight.weight0;
                }

                if (boneWeight.weight1 > 0.00001f)
                {
                    if (!affectedWeights.Contains(boneWeight.boneIndex1))
                    {
                        affectedWeights.Add(boneWeight.boneIndex1);
                    }

                    //get our mesh from local to world space   
                    tVert += bones[boneWeight.boneIndex1].localToWorldMatrix.MultiplyPoint3x4
                    (ActiveMeshData.bindposes[boneWeight.boneIndex1].MultiplyPoint3x4(triVerts[i])) * boneWeight.weight1;
                }

                if (boneWeight.weight2 > 0.00001f)
                {
                    if (!affectedWeights.Contains(boneWeight.boneIndex2))
                    {
                        affectedWeights.Add(boneWeight.boneIndex2);
                    }

                    //get our mesh from local to world space   
                    tVert += bones[boneWeight.boneIndex2].localToWorldMatrix.MultiplyPoint3x4
                    (ActiveMeshData.bindposes[boneWeight.boneIndex2].MultiplyPoint3x4(triVerts[i])) * boneWeight.weight2;
                }

                if (boneWeight.weight3 > 0.00001f)
                {
                    if (!affectedWeights.Contains(boneWeight.boneIndex3))
                    {
                        affectedWeights.Add(boneWeight.boneIndex3);
                    }

                    //get our mesh from local to world space   
                    tVert += bones[boneWeight.boneIndex3].localToWorldMatrix.MultiplyPoint3x4
                        (ActiveMeshData.bindposes[boneWeight.boneIndex3].MultiplyPoint3x4(triVerts[i])) * boneWeight.weight3;
                }

                //assign our new transformed vert
                triVerts[i] = tVert;
            }

            //calculate our bary centric weighted verts to get our hit point
            var tVertexArray = new Vector3[] {  triVerts[0], triVerts[1], triVerts[2]  };

            tVertexArray[0] *= baryCentriCoords.x;
            tVertexArray[1] *= baryCentriCoords.y;
            tVertexArray[2] *= baryCentriCoords.z;

            // The point inside the deformed triangle given by the barycentric weights.
            var point = tVertexArray[0] + tVertexArray[1] + tVertexArray[2];

            //now find closest bone to our calculated poit
            int closestIndex = 0;
            float minDist = float.MaxValue;

            //look for lowest dist
            foreach (var b in affectedWeights)
            {
                //check distance
                float dist = (point - bones[b].position).sqrMagnitude;
                if(dist < minDist)
                {
                    closestIndex = b;
                    minDist = dist;
                }
            }

            //get our closest weight
            bone = bones[closestIndex];
            return true;
        }

        /// <summary>
        /// Returns C# class of our deformed face
        /// </summary>
        /// <param name="triangleID">Triangles ID</param>
        /// <param name="baryCentriCoords">Barycentric coordinates</param>
        /// <returns></returns>
        public override bool GetPointOnSkinnedMesh(int triangleID, Vector3 baryCentriCoords, out DRCFace face)
        {
            // The point is deformed by bones, so without bones nothing can be computed.
            if (bones == null)
            {
                face = null;
                return false;
            }

            if (bones.Length == 0)
            {
                face = null;
                return false;
            }

            // Triangle number times three gives the offset of its first index in tris.
            int index = triangleID * 3;
            var triVerts = new Vector3[]
                {
                ActiveMeshData.verts[ActiveMeshData.tris[index]],
                ActiveMeshData.verts[ActiveMeshData.tris[index + 1]],
                ActiveMeshData.verts[ActiveMeshData.tris[index + 2]]
                };

            for (int i = 0; i < triVerts.Length; i++)
            {
                //our transformed vertex
                var tVert = Vector3.zero;

                //get our bone weights
                var boneWeight = ActiveMeshData.boneWeights[ActiveMeshData.tris[index + i]];

                if (boneWeight.weight0 > 0.00001f)
                {
                    //get our mesh from local to world space   
                    tVert += bones[boneWeight.boneIndex0].localToWorldMatrix.MultiplyPoint3x4
                    (ActiveMeshData.bindposes[boneWeight.boneIndex0].MultiplyPoint3x4(triVerts[i])) * boneWeight.weight0;
                }

                if (boneWeight.weight1 > 0.00001f)
                {
                    //get our mesh from local to world space   
                    tVert += bones[boneWeight.boneIndex1].localToWorldMatrix.MultiplyPoint3x4
                    (ActiveMeshData.bindposes[boneWeight.boneIndex1].MultiplyPoint3x4(triVerts[i])) * boneWeight.weight1;
                }

                if (boneWeight.weight2 > 0.00001f)
                {
                    //get our mesh from local to world space   
                    tVert += bones[boneWeight.boneIndex2].localToWorldMatrix.MultiplyPoint3x4
                    (ActiveMeshData.bindposes[boneWeight.boneIndex2].MultiplyPoint3x4(triVerts[i])) * boneWeight.weight2;
                }

                if (boneWeight.weight3 > 0.00001f)
                {
                    //get our mesh from local to world space   
                    tVert += bones[boneWeight.boneIndex3].localToWorldMatrix.MultiplyPoint3x4
                        (ActiveMeshData.bindposes[boneWeight.boneIndex3].MultiplyPoint3x4(triVerts[i])) * boneWeight.weight3;
                }

                //assign our new transformed vert
                triVerts[i] = tVert;
            }

            //calculate our bary centric weighted verts to get our hit point
            var tVertexArray = new Vector3[] { triVerts[0], triVerts[1], triVerts[2] };

            // The normal is taken from the full deformed corners before they are scaled by the
            // barycentric weights, since scaling would distort the edges.
            Vector3 normal = Vector3.Cross((tVertexArray[1] - tVertexArray[0]), (tVertexArray[2] - tVertexArray[0])).normalized;
            tVertexArray[0] *= baryCentriCoords.x;
            tVertexArray[1] *= baryCentriCoords.y;
            tVertexArray[2] *= baryCentriCoords.z;

            // Point and normal are in world space, deformed by bone weights only.
            face = new DRCFace(tVertexArray[0] + tVertexArray[1] + tVertexArray[2], normal);

            return true;
        }


        /// <summary>
        /// Returns a list of worldSpaceTriangles according to tag
        /// </summary>
        /// <param name="tagID">Tag id to query</param>
        public sealed override bool GetTrianglesFromTag(int tagID, out Vector3[] _vertices, out int[] _triangles, out Vector2[] _uvs,
            out Vector3[] _normals)
        {
            // Fails only when the active mesh has tags but tags are not in use. With no tags on
            // the mesh it continues.
            if ((!IsUsingTags) && (ActiveMeshData.tags != null && ActiveMeshData.tags.Count > 0))
            {
                _vertices = null;
                _triangles = null;
                _uvs = null;
                _normals = null;
                return false;
            }

            // Counts triangle numbers alongside a.
            int i = 0;

            //get our triangles with matching tags from all objects
            List<int> allTriangles = new List<int>();

            // TrianglesTags holds one tag per triangle, so the loop counter is the triangle
            // number.
            for (int a = 0; a < TrianglesTags.Count; a++)
            {
                if (TrianglesTags[a] == tagID)
                {
                    allTriangles.Add(i);
                }
                i++;
            }

            var vertices = new List<Vector3>();
            var normals = new List<Vector3>();
            var indices = new List<int>();
            var uvs = new List<Vector2>();

            //get our normals from our mesh
            var bakedNormals = ActiveMeshData.meshI.normals;

            //transform our vertices
            if (bTransformOnce)
            {
                if (!bTransformed)
                {
                    bTransformed = true;

                    //transform our vertices before doing the raycast job
                    TransformVertices();
                }
            }
            else
            {
                TransformVertices();
            }

            // Output is un-indexed: each triangle gets three vertices of its own and sequential
            // indices. Example: two matching triangles give six vertices and indices 0–5.
            for (int j = 0; j < allTriangles.Count; j++)
            {
                int a = (allTriangles[j] * 3);
                int b = (allTriangles[j] * 3) + 1;
                int c = (allTriangles[j] * 3) + 2;

                // Sequential indices because the vertices are added unshared, three per triangle.
                indices.Add(j * 3);
                indices.Add(j * 3 + 1);
                indices.Add(j * 3 + 2);

                // Vertices are returned in the frame of the last deformation: world space on the
                // bone path, the renderer frame on the bake path.
                vertices.Add(vertsTransformed[ActiveMeshData.tris[a]]);
                vertices.Add(vertsTransformed[ActiveMeshData.tris[b]]);
                vertices.Add(vertsTransformed[ActiveMeshData.tris[c]]);

                // Without UVs the UV list stays empty, so _uvs can be shorter than _vertices.
                if (ActiveMeshData.hasUVs)
                {
                    uvs.Add(ActiveMeshData.uvs[ActiveMeshData.tris[a]]);
                    uvs.Add(ActiveMeshData.uvs[ActiveMeshData.tris[b]]);
                    uvs.Add(ActiveMeshData.uvs[ActiveMeshData.tris[c]]);
                }

                normals.Add(bakedNormals[ActiveMeshData.tris[a]]);
                normals.Add(bakedNormals[ActiveMeshData.tris[b]]);
                normals.Add(bakedNormals[ActiveMeshData.tris[c]]);
            }

            _vertices = vertices.ToArray();
            _triangles = indices.ToArray();
            // May be empty when the mesh has no UVs.
            _uvs = uvs.ToArray();
            _normals = normals.ToArray();

            // Also returns true with empty arrays when no triangle carries the tag.
            return true;
        }
    }
}
