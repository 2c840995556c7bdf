/*
 * Makes a MeshRenderer object raycastable against its own triangles. One of three Initialize
 * overloads, or Start, runs Initialization: it validates the renderer and its MeshFilter, prepares
 * the mesh data object, takes its first entry as ActiveMeshData and loads its native buffers, and
 * when LODs are on it starts the LOD update coroutine. The query methods (ray, fast ray, sphere
 * sweep, sphere and box overlap) share one pattern: a cheap world-space bounds test, then a job
 * scheduled and completed at once on the active mesh's native vertices and triangles, then mapping
 * of the result back to world space. The ray and sphere-cast methods reuse the ObjectMemory
 * instance oM, which is created only at the end of a successful Initialization.
 * GetTrianglesFromTag copies the triangles carrying one tag into fresh arrays.
 */
using System.Collections.Generic;
using UnityEngine;
using TriLibCore.General;
using Unity.Mathematics;
using Unity.Jobs;
using Unity.Burst;
using Unity.Collections;

namespace DynamicRaycastJobs
{
    /// <summary>
    /// Kind value copied into each hit's hitObjectType; Initialization of this class always sets
    /// RigidMesh, and the LOD-array overload also builds its mesh data with RigidMesh.
    /// </summary>
    public enum ObjectType { SkinnedMesh, RigidMesh, Collider, SimpleMesh }

    /// <summary>
    /// A DRCM for objects drawn by a MeshRenderer with a MeshFilter on the same GameObject; every
    /// initialization path rejects any other renderer type.
    /// </summary>
    [System.Serializable]
    public class SRCMesh : DRCM
    {
        /// <summary>
        /// --------------------- Initialization --------------------------
        /// </summary>
        /// 

        /// <summary>
        /// Initialize as simple DRCM. MeshData only
        /// </summary>
        public void Initialize(Renderer renderComponent, Transform rootTransform)
        {
            // In this overload nothing is assigned before the MeshRenderer check, so a failed call
            // leaves every field, Initialized included, as it was.
            if (renderComponent == null)
            {
                Debug.Log("DRCS.EXCEPTION: Render Component is null");
                return;
            }

            if (rootTransform == null)
            {
                Debug.Log("DRCS.EXCEPTION: Root Transform Component is null");
                return;
            }

            // The as-cast yields null for other renderer types, and Unity's object-to-bool
            // conversion turns that into false, so only a MeshRenderer gets past here.
            if (renderComponent as MeshRenderer)
            {
                this.rootTransform = rootTransform;
                this.renderComponent = renderComponent;

                // After that call Init
                Initialization();
            }
            else
            {
                Debug.LogError("DRCS.EXCEPTION: The Renderer Component is not of type 'Mesh Renderer'", this.transform);
            }
        }

        /// <summary>
        /// Initialize with LOD mesh arrays
        /// </summary>
        public void Initialize(Renderer renderComponent, Transform rootTransform, Mesh[] LODMeshesVis, Mesh[] LODMeshesInt, float[] LODDistances, bool swapLODMeshes, bool lowestLODWhenCulled)
        {
            // A null renderer or root only logs and leaves Initialized untouched, unlike the array
            // checks below.
            if (renderComponent == null)
            {
                Debug.Log("DRCS.EXCEPTION: Render Component is null");
                return;
            }

            if (rootTransform == null)
            {
                Debug.Log("DRCS.EXCEPTION: Root Transform Component is null");
                return;
            }

            // A missing array or a length mismatch among the three LOD arrays clears Initialized
            // without logging; index l in each array describes the same LOD level, so all three
            // need one entry per level.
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

            // Any array length equal to or above DRCMaxLODs is rejected, so with matching lengths
            // at most DRCMaxLODs - 1 levels are accepted.
            if (LODMeshesVis.Length >= DRCMaxLODs || LODMeshesInt.Length >= DRCMaxLODs || LODDistances.Length >= DRCMaxLODs)
            {
                Debug.LogError("DRCS.EXCEPTION: You are trying to add more LOD levels than supported. You can add up to " + DRCMaxLODs + " levels!", this.transform);
                return;
            }

            if (renderComponent as MeshRenderer)
            {
                this.renderComponent = renderComponent;
                this.rootTransform = rootTransform;
                this.useLODs = true;

                // Starts from an empty internal mesh data object of kind RigidMesh and fills it
                // level by level, LOD 0 first, with LODMeshesVis[l], LODMeshesInt[l] and
                // LODDistances[l].
                CreateMeshDataInternalEmpty(ObjectType.RigidMesh);

                for (int l = 0; l < LODMeshesVis.Length; l++)
                {
                    MeshData.Add(l, LODMeshesVis[l], LODMeshesInt[l], LODDistances[l]);
                }

                // Called once, after every level has been added; its return value is not checked
                // here.
                MeshData.TryInitializeMeshData();

                // An existing LOD controller is kept across repeated Initialize calls and only its
                // two flags are rewritten; a new one is bound to Camera.main as it is at creation
                // time.
                if (cullObject == null)
                {
                    cullObject = new DRCLOD(this, MeshData, Camera.main);
                }

                cullObject.swapLODMeshes = swapLODMeshes;
                cullObject.lowestLODWhenIsCulled = lowestLODWhenCulled;

                // And init
                Initialization();
            }
            else
            {
                Debug.LogError("DRCS.EXCEPTION: The Renderer Component is not of type 'Mesh Renderer'", this.transform);
            }
        }

        /// <summary>
        /// Initialize from array of DRCMO
        /// </summary>
        /// <param name="meshObject"></param>
        public void Initialize(Renderer renderComponent, Transform rootTransform, DRCMO _meshObject, bool useLODs, bool swapLODMeshes, bool lowestLODWhenCulled)
        {
            if (renderComponent == null)
            {
                Debug.Log("DRCS.EXCEPTION: Render Component is null");
                return;
            }

            if (rootTransform == null)
            {
                Debug.Log("DRCS.EXCEPTION: Root Transform Component is null");
                return;
            }

            // A null mesh data object logs and returns before any field is assigned.
            if (_meshObject == null)
            {
                Debug.Log("DRCS.EXCEPTION: Mesh Data Object is null");
                return;
            }

            if (renderComponent as MeshRenderer)
            {
                this.renderComponent = renderComponent;
                this.rootTransform = rootTransform;
                this.useLODs = useLODs;

                // The supplied object is assigned before it is validated, so if the IsReady or
                // empty check below fails, MeshData still points at it while the component stays
                // uninitialized.
                MeshData = _meshObject;

                if (!MeshData.IsReady)
                {
                    Debug.LogError("DRCS.ERROR: A valid Mesh Data Object is required !");
                    return;
                }

                // Being ready is not enough: the object must hold at least one mesh entry, because
                // Initialization takes entry 0 as the active mesh.
                if (MeshData.MeshData == null || MeshData.MeshData.Count == 0)
                {
                    Debug.LogError("DRCS.ERROR: The Mesh Data Object is not initialized or has no any meshes loaded !");
                    return;
                }

                this.useLODs = useLODs;

                // Setup LOD if we have to
                if (useLODs)
                {
                    // The LOD controller is created only when LODs are used; without it no
                    // UpdateFull runs and entry 0 remains the active mesh.
                    if (cullObject == null)
                    {
                        cullObject = new DRCLOD(this, MeshData, Camera.main);
                    }
                    cullObject.swapLODMeshes = swapLODMeshes;
                    cullObject.lowestLODWhenIsCulled = lowestLODWhenCulled;
                }

                // And init
                Initialization();
            }
            else
            {
                Debug.LogError("DRCS.EXCEPTION: The Renderer Component is not of type 'Mesh Renderer'", this.transform);
            }
        }

        /// <summary>
        /// Finalize initialization
        /// </summary>
        private void Initialization()
        {
            // Set before any check, so even a run that fails marks the object as RigidMesh.
            objectType = ObjectType.RigidMesh;

            // Check for null components
            if (renderComponent == null || rootTransform == null)
            {
                Debug.LogError("DRCS.EXCEPTION: 'Mesh Renderer' or 'RootTransform' component is missing!", this.transform);
                return;
            }
            else
            {
                if (renderComponent as MeshRenderer)
                {
                    // A MeshFilter must sit on the renderer's GameObject; its sharedMesh becomes
                    // originalMesh only if none was set earlier, so a preset originalMesh wins.
                    if (!renderComponent.GetComponent<MeshFilter>())
                    {
                        Debug.LogError("DRCS.EXCEPTION: Mesh Filter component is missing!", this.transform);
                        return;
                    }

                    if (originalMesh == null)
                        originalMesh = renderComponent.GetComponent<MeshFilter>().sharedMesh;

                    if (originalMesh == null)
                    {
                        Debug.LogError("DRCS.EXCEPTION: Mesh Filter has no mesh!", this.transform);
                        return;
                    }
                }
                else
                {
                    Debug.LogError("DRCS.EXCEPTION: The Renderer Component is not of type 'Mesh Renderer'", this.transform);
                    return;
                }
            }

            // An existing mesh data object that is not yet ready gets one initialization attempt;
            // without one, CreateMeshDataInternal builds an internal object, which is then marked
            // as not shared.
            if (meshObject != null)
            {
                if (!meshObject.IsReady)
                {
                    if (!meshObject.TryInitializeMeshData())
                    {
                        Debug.Log("DRCS.EXCEPTION: Mesh data object not Initialized. Check for missing meshes in all slots !");
                        return;
                    }
                }
            }
            else
            {
                CreateMeshDataInternal();

                if (meshObject.MeshData.Count >= 0)
                {
                    if (!meshObject.TryInitializeMeshData())
                    {
                        Debug.Log("DRCS.EXCEPTION: Internal mesh data object not created. Skinned Mesh Renderer is probably missing a mesh!");
                        return;
                    }

                    meshObject.SetIsShared(false);
                }
            }

            // An object with no entries stops here with Initialized unchanged.
            if (meshObject.MeshData.Count == 0)
            {
                return;
            }

            // Active data
            ActiveMeshData = meshObject.MeshData[0];

            // Check if we have elements
            if (!ActiveMeshData.IsInitialized)
            {
                // Entry 0 is the starting active mesh; if it is not initialized, the whole object
                // is marked uninitialized.
                Debug.LogError("DRCS.Error: Object not initialized! Check for missing elements! ");
                Initialized = false;
                return;
            }

            // Load native vertices, triangles and uvs (if needed)
            meshObject.Load();

            // Call internal update to figure out the LOD
            if (useLODs)
            {
                // With LODs, UpdateFull runs once synchronously to choose the starting level
                // before the coroutine named "update" starts; if it fails, the method returns
                // before oM exists and before Initialized is set.
                if (!UpdateFull())
                {
                    Debug.Log("DRCS.ERROR: Something's not correct with the mesh data! ");
                    return;
                }
                else
                    StartCoroutine("update");
            }

            // Create reusable RayHit object
            oM = new ObjectMemory();

            // Set last, so every early return above leaves Initialized unset; the query methods
            // dereference oM and ActiveMeshData without checking this flag.
            Initialized = true;
        }

        /// <summary>
        /// Unity calls Start once, before this component's first Update. An object already set up
        /// by an Initialize overload skips Initialization; the object is registered with DRCS only
        /// if it ends up initialized.
        /// </summary>
        private void Start()
        {
            if (!Initialized)
            {
                Initialization();
            }

            if (Initialized)
            {
                DRCS.Add(this);
            }
        }

        /// <summary>
        /// --------------------- RayCast Methods --------------------------
        /// </summary>
        /// 

        /// <summary>
        /// Fast Raycast - returns true if is hit
        /// </summary>
        public override sealed bool RayCastFast(DRCRay _ray, float distance)
        {
            // Excluded or inactive objects report no hit without touching oM.
            if (excludeFromSystem || !IsActiveAndEnabled) { return false; }

            oM.Clear();
            // Check AABB
            if (TestAABB)
            {
                // The Unity Ray and the renderer's world-space bounds give a cheap rejection: a
                // miss, or a box entry farther than distance, returns before any job is scheduled.
                oM.aabbDist = float.MaxValue;
                oM.unityRay.origin = _ray.origin;
                oM.unityRay.direction = _ray.direction;

                if (!renderComponent.bounds.IntersectRay(oM.unityRay, out oM.aabbDist))
                    return false;

                if (oM.aabbDist > distance)
                    return false;
            }

            // The ray is moved into the mesh's local space with the inverse of localToWorldMatrix
            // (MultiplyPoint3x4 for the origin, MultiplyVector for the direction), so the job can
            // test the untransformed native vertices. E.g., an object at (0,0,5) with no rotation
            // or scale turns origin (0,0,0) into (0,0,-5) and keeps the direction.
            oM.ray = _ray;
            oM.objectMatrix = renderComponent.localToWorldMatrix;
            oM.ray.origin = oM.objectMatrix.inverse.MultiplyPoint3x4(oM.ray.origin);
            oM.ray.direction = oM.objectMatrix.inverse.MultiplyVector(oM.ray.direction);

            // Indicade if we have a hit as integer [1] or [0], (it is recommended for boolean to prevent
            //lock at thread with if statement )
            NativeArray<int> hit = new NativeArray<int>(1, Allocator.TempJob);


            // Schedule followed at once by Complete runs the job to the end on this call, so
            // hit[0] can be read right away; the TempJob array is disposed immediately afterward.
            RayCastFastJob job = new RayCastFastJob()
            {
                ray = oM.ray,
                verts = ActiveMeshData.vertsNative,
                tris = ActiveMeshData.trisNative,
                result = hit
            };

            JobHandle jobHandle = job.Schedule();
            jobHandle.Complete();

            bool _hit = (hit[0] == 1);

            if (hit.IsCreated) hit.Dispose();
            return _hit;
        }

        /// <summary>
        /// Raycast the mesh - you have to pass DRCHitInfo object as ref, to retrieve hit data
        /// </summary>
        public override sealed bool RayCast(DRCRay ray, float distance, ref DRCHitInfo hitInfo)
        {
            if (excludeFromSystem || !IsActiveAndEnabled) return false;

            oM.Clear();
            // Check AABB
            if (TestAABB)
            {
                oM.aabbDist = float.MaxValue;
                oM.unityRay.origin = ray.origin;
                oM.unityRay.direction = ray.direction;

                if (!renderComponent.bounds.IntersectRay(oM.unityRay, out oM.aabbDist))
                    return false;

                if (oM.aabbDist > distance)
                    return false;
            }

            oM.ray = ray;
            oM.hitInfo.Clear();

            oM.objectMatrix = renderComponent.localToWorldMatrix;
            oM.ray.origin = oM.objectMatrix.inverse.MultiplyPoint3x4(oM.ray.origin);
            oM.ray.direction = oM.objectMatrix.inverse.MultiplyVector(oM.ray.direction);

            // Create a native array with only one element
            NativeArray<DRCHitInfoJob> drc = new NativeArray<DRCHitInfoJob>(1, Allocator.TempJob);

            // Uses the same bounds test and local-space ray as RayCastFast; only the one-element
            // hit array is allocated per call, while verts, tris and tags are the active mesh's
            // native buffers passed as they are.
            RayCastJob job = new RayCastJob()
            {
                hitInfo = drc,
                ray = oM.ray,
                verts = ActiveMeshData.vertsNative,
                tris = ActiveMeshData.trisNative,
                tags = ActiveMeshData.tagsNative,
                IsUsingTags = ActiveMeshData.usingTags
            };

            JobHandle jobHandle = job.Schedule();
            jobHandle.Complete();

            // set hit info 
            oM.hitInfo.Clear();
            // A hitDistance below float.MaxValue is what marks a hit here.
            if (drc[0].hitDistance < float.MaxValue)
            {
                // The local hit point goes back to world space, and the distance is measured in
                // world space from it to the world-space ray origin, so object scale is reflected.
                // E.g., a uniform scale of 2 turns a local distance of 1.5 into 3.
                oM.I = oM.objectMatrix.MultiplyPoint3x4(drc[0].hitPoint);
                oM.hitDistance = math.distance(oM.I, oM.objectMatrix.MultiplyPoint3x4(oM.ray.origin));
                // The normal goes through the transpose of the inverse object matrix, which keeps
                // it perpendicular to the surface under non-uniform scale, and is then normalized.
                oM.n = oM.objectMatrix.transpose.inverse.MultiplyPoint3x4(drc[0].hitNormal).normalized;

                oM.hitInfo.barycentricCoordinate = drc[0].barycentricCoordinate;
                // The UV is the barycentric blend of the three corner UVs. The job's triangleIndex
                // is the position of the triangle's first entry in tris, so its corners sit at
                // triangleIndex, +1 and +2; without UVs the value is Vector2.zero.
                oM.hitInfo.textureCoordinates = ActiveMeshData.hasUVs ? ActiveMeshData.uvs[ActiveMeshData.tris[drc[0].triangleIndex]] * drc[0].barycentricCoordinate.x + ActiveMeshData.uvs[ActiveMeshData.tris[drc[0].triangleIndex + 1]] * drc[0].barycentricCoordinate.y + ActiveMeshData.uvs[ActiveMeshData.tris[drc[0].triangleIndex + 2]] * drc[0].barycentricCoordinate.z : Vector2.zero;
                oM.hitInfo.hitObject = rootTransform.gameObject;
                oM.hitInfo.hitObjectRenderer = renderComponent as MeshRenderer;
                oM.hitInfo.hitPoint = oM.I;
                oM.hitInfo.hitNormal = oM.n;
                oM.hitInfo.hitDistance = oM.hitDistance;
                // Dividing by 3 turns that first-entry position into a triangle number, e.g. 27
                // becomes 9, which is also the index into TrianglesTags.
                oM.hitInfo.triangleIndex = (drc[0].triangleIndex / 3);
                oM.hitInfo.drcTag = IsUsingTags ? DRCS.GetTag(TrianglesTags[oM.hitInfo.triangleIndex]) : "default";
                oM.hitInfo.lodHit = activeLODID;
                oM.hitInfo.hitObjectType = objectType;
                oM.hitInfo.drcmObject = this;
            }

            // The caller receives oM.hitInfo in both cases; on a miss it holds whatever Clear left
            // in it.
            hitInfo = oM.hitInfo;
            if (drc.IsCreated) drc.Dispose();
            return (hitInfo.hitDistance < float.MaxValue);
        }

        /// <summary>
        /// SphereCast
        /// </summary>
        /// <param name="radius"></param>
        /// <param name="oldPosition"></param>
        /// <param name="currentPosition"></param>
        public override sealed bool SphereCast(float radius, Vector3 oldPosition, Vector3 currentPosition, ref DRCHitInfo hitInfo)
        {
            if (excludeFromSystem || !IsActiveAndEnabled) return false;

            // Check AABB
            if (TestAABB)
            {
                // Add an offset
                Bounds aabb = renderComponent.bounds;
                // Growing the bounds' extents by radius lets a point ray stand in for the moving
                // sphere: extents (1,1,1) with radius 0.5 become (1.5,1.5,1.5). The ray runs from
                // oldPosition toward currentPosition, and a box entry beyond the segment length
                // rejects the sweep.
                aabb.extents += Vector3.one * radius;
                float aabbDist;
                if (!aabb.IntersectRay(new Ray(oldPosition, (currentPosition - oldPosition).normalized), out aabbDist))
                    return false;

                if (aabbDist > (currentPosition - oldPosition).magnitude)
                    return false;
            }

            // Both sweep endpoints are moved into local space; radius is passed to the job
            // unchanged.
            oM.objectMatrix = renderComponent.localToWorldMatrix;
            float3 _oldPosition = oM.objectMatrix.inverse.MultiplyPoint3x4(oldPosition);
            float3 _currentPosition = oM.objectMatrix.inverse.MultiplyPoint3x4(currentPosition);

            // Create a native list with elements
            TriLibCore.General.NativeList<DRCHitInfoJob> results = new TriLibCore.General.NativeList<DRCHitInfoJob>(0, Allocator.TempJob);
            // When the mesh has no tags, a zero-length array fills the job's tags field so it
            // always holds a created container; that array is disposed as soon as the job
            // completes.
            NativeArray<int> dummy = new NativeArray<int>(0, Allocator.TempJob);

            SphereCastJob job = new SphereCastJob()
            {
                verts = ActiveMeshData.vertsNative,
                tris = ActiveMeshData.trisNative,
                oldPos = _oldPosition,
                curPos = _currentPosition,
                radius = radius,
                drcHitInfos = results,
                tags = ActiveMeshData.usingTags ? ActiveMeshData.tagsNative : dummy,
                IsUsingTags = ActiveMeshData.usingTags
            };

            // Schedule 
            JobHandle jobHandle = job.Schedule();
            jobHandle.Complete();

            dummy.Dispose();

            // Extract results
            bool _hitCheck = false;
            // The job can report several candidates; a linear scan keeps the one with the smallest
            // hitDistance, and on ties the first one wins.
            if (results.Count > 0)
            {
                int hitID = 0;
                float hitDistance = float.MaxValue;

                // Get the closest one
                for (int id = 0; id < results.Count; id++)
                {
                    if (results[id].hitDistance < hitDistance)
                    {
                        hitID = id;
                        hitDistance = results[id].hitDistance;
                    }
                }

                if (results[hitID].hitDistance < float.MaxValue)
                {
                    // hitInfo is written field by field only on a hit and is never cleared in this
                    // method, so on a miss the caller's earlier values stay. MultiplyPoint is used
                    // here while the ray methods use MultiplyPoint3x4; for the affine matrices of
                    // a Transform both give the same point.
                    hitInfo.hitPoint = oM.objectMatrix.MultiplyPoint(results[hitID].hitPoint);
                    hitInfo.hitNormal = math.normalize(oM.objectMatrix.transpose.inverse.MultiplyPoint3x4(results[hitID].hitNormal));
                    hitInfo.hitObject = rootTransform.gameObject;
                    hitInfo.hitObjectRenderer = renderComponent as MeshRenderer;
                    hitInfo.triangleIndex = (results[hitID].triangleIndex / 3);
                    hitInfo.drcTag = IsUsingTags ? DRCS.GetTag(TrianglesTags[hitInfo.triangleIndex]) : "default";
                    hitInfo.lodHit = activeLODID;
                    hitInfo.hitObjectType = objectType;
                    // The distance is copied straight from the job, without the world-space
                    // remeasuring that RayCast does.
                    hitInfo.hitDistance = results[hitID].hitDistance;
                    hitInfo.drcmObject = this;
                    hitInfo.barycentricCoordinate = results[hitID].barycentricCoordinate;
                    // Same first-entry indexing and barycentric UV blend as in RayCast.
                    int firstIndex = results[hitID].triangleIndex;
                    hitInfo.textureCoordinates = ActiveMeshData.hasUVs ? ActiveMeshData.uvs[ActiveMeshData.tris[firstIndex]] * hitInfo.barycentricCoordinate.x + ActiveMeshData.uvs[ActiveMeshData.tris[firstIndex + 1]] * hitInfo.barycentricCoordinate.y + ActiveMeshData.uvs[ActiveMeshData.tris[firstIndex + 2]] * hitInfo.barycentricCoordinate.z : Vector2.zero;
                    _hitCheck = true;
                }
            }

            if (results.NativeArray.IsCreated) results.Dispose();
            return _hitCheck;
        }

        public override sealed void OverlapSphere(Vector3 sphereCenter, float sphereRadius, ref List<DRCM> overlappedObjects, bool includeExcludedObjects, bool testTriangleMesh)
        {
            // Inactive objects are always skipped; excluded ones are skipped only when
            // includeExcludedObjects is false.
            if (!IsActiveAndEnabled) { return; }

            if (!includeExcludedObjects && excludeFromSystem) return;

            // AABB test
            float aabbSqrDist = sphereRadius * sphereRadius;
            Vector3 min = renderComponent.bounds.min;
            Vector3 max = renderComponent.bounds.max;

            Vector3 closestPointAABB = Vector3.Min(Vector3.Max(sphereCenter, min), max);

            if ((closestPointAABB - sphereCenter).sqrMagnitude <= aabbSqrDist)
            {
                if (testTriangleMesh)
                {
                    // Check Triangle Mesh
                    NativeArray<float3> worldVertices = new NativeArray<float3>(ActiveMeshData.meshI.vertexCount, Allocator.TempJob);

                    // Unlike the ray methods, this test runs in world space: a parallel job in
                    // batches of 64 copies every local vertex into a world-space array sized by
                    // meshI.vertexCount, and it must complete before the overlap job reads that
                    // array.
                    Matrix4x4 objectMatrix = renderComponent.localToWorldMatrix;
                    TransformVerticesByMatrixWithSourceJob job = new TransformVerticesByMatrixWithSourceJob()
                    {
                        matrix = objectMatrix,
                        verticesSource = ActiveMeshData.vertsNative,
                        verticesDestination = worldVertices
                    };

                    JobHandle jobHandleTransform = job.Schedule(worldVertices.Length, 64);
                    jobHandleTransform.Complete();

                    NativeArray<int> result = new NativeArray<int>(1, Allocator.TempJob);

                    OverlapSphereJob joba = new OverlapSphereJob()
                    {
                        sphereCenter = sphereCenter,
                        sphereRadius = sphereRadius,
                        tris = ActiveMeshData.trisNative,
                        verts = worldVertices,
                        result = result
                    };

                    JobHandle jobHandle = joba.Schedule();
                    jobHandle.Complete();

                    // A result of 1 adds this object to the caller's list once; both TempJob
                    // arrays are freed afterward.
                    if (result[0] == 1)
                    {
                        overlappedObjects.Add(this);
                    }
                    if (result.IsCreated) result.Dispose();
                    if (worldVertices.IsCreated) worldVertices.Dispose();
                }
                else
                {
                    // Just add it to the list
                    overlappedObjects.Add(this);
                }

            }
            // else do nothing
        }

        /// <summary>
        /// Overlap between OBB and mesh
        /// </summary>
        /// <param name="obb"></param>
        public override sealed void OverlapBox(ref OBB obb, Quaternion boxOrientation, ref List<DRCM> overlappedObjects, bool includeExcludedObjects, bool testTriangleMesh)
        {
            if (!IsActiveAndEnabled) { return; }

            if (!includeExcludedObjects && excludeFromSystem) return;

            // AABB test
            OBB obbAabb = new OBB(renderComponent.bounds.center, Vector3.right, Vector3.up, Vector3.forward, renderComponent.bounds.extents);

            // The world bounds become an axis-aligned OBB with the bounds' half extents, so the
            // coarse test is OBB against OBB.
            if (OverlapOBBOBB(ref obb, ref obbAabb))
            {
                if (testTriangleMesh)
                {
                    // Create appropriate matrix
                    // So it be LocalSpace_Of_TriMesh concat Pobj_Mtx, Socale and Rotation
                    Matrix4x4 boxMatrix = Matrix4x4.TRS(obb.c, boxOrientation, obb.e * 2);
                    boxMatrix = boxMatrix.inverse * renderComponent.localToWorldMatrix;

                    // Check Triangle Mesh
                    // Transform them from object to world
                    NativeArray<float3> worldVertices = new NativeArray<float3>(ActiveMeshData.meshI.vertexCount, Allocator.TempJob);

                    TransformVerticesByMatrixWithSourceJob job = new TransformVerticesByMatrixWithSourceJob()
                    {
                        matrix = boxMatrix,
                        verticesSource = ActiveMeshData.vertsNative,
                        verticesDestination = worldVertices
                    };

                    JobHandle jobHandleTransform = job.Schedule(worldVertices.Length, 64);
                    jobHandleTransform.Complete();

                    // Run the test
                    NativeArray<int> result = new NativeArray<int>(1, Allocator.TempJob);
                    // The job tests the box-space triangles; its four extra arrays are fixed-size
                    // scratch space for box normals, box corners, triangle edges and triangle
                    // corners.
                    OverlapBoxJob joba = new OverlapBoxJob()
                    {
                        verts = worldVertices,
                        tris = ActiveMeshData.trisNative,
                        res = result,
                        boxNormals = new NativeArray<float3>(3, Allocator.TempJob),
                        boxVerts = new NativeArray<float3>(8, Allocator.TempJob),
                        triangleEdges = new NativeArray<float3>(3, Allocator.TempJob),
                        triangleVerts = new NativeArray<float3>(3, Allocator.TempJob),
                    };

                    JobHandle jobHandle = joba.Schedule();
                    jobHandle.Complete();

                    if (result[0] == 1)
                    {
                        overlappedObjects.Add(this);
                    }
                    if (result.IsCreated) result.Dispose();
                    if (worldVertices.IsCreated) worldVertices.Dispose();
                }
                else
                {
                    // Just add it to the list
                    overlappedObjects.Add(this);
                }
            }
            // else do nothing
        }

        /// <summary>
        /// Get all Triangles by specific tag { vertices, triangles }
        /// </summary>
        /// <param name="tagID"></param>
        /// <param name="_vertices"></param>
        /// <param name="_triangles"></param>
        public override sealed bool GetTrianglesFromTag(int tagID, out Vector3[] _vertices, out int[] _triangles, out Vector2[] _uvs, out Vector3[] _normals)
        {
            // check if we are using tags
            if (!IsUsingTags)
            {
                // Without tags, all four outputs are null and the result is false.
                _vertices = null;
                _triangles = null;
                _uvs = null;
                _normals = null;
                return false;
            }

            // TrianglesTags holds one tag per triangle, so this loop collects the numbers of the
            // triangles whose tag equals tagID; t always equals i.
            int t = 0;
            List<int> triangleIDs = new List<int>();
            for (int i = 0; i < TrianglesTags.Count; i++)
            {
                if (TrianglesTags[i] == tagID)
                {
                    triangleIDs.Add(t);
                }
                t++;
            }

            List<Vector3> verts = new List<Vector3>();
            List<Vector3> norms = new List<Vector3>();
            List<int> tris = new List<int>();
            List<Vector2> uvs = new List<Vector2>();
            // Normals are read from the MeshFilter's sharedMesh, while positions and UVs come from
            // ActiveMeshData.
            Vector3[] normals = renderComponent.GetComponent<MeshFilter>().sharedMesh.normals;

            // Each selected triangle gets three fresh vertices, so the output shares no vertices
            // and its index list simply counts 0,1,2,3 and so on. E.g., selected triangles 2 and 5
            // read source entries tris[6..8] and tris[15..17] and produce indices 0 to 5.
            for (int i = 0; i < triangleIDs.Count; i++)
            {
                int k = (triangleIDs[i] * 3);
                int k1 = (triangleIDs[i] * 3 + 1);
                int k2 = (triangleIDs[i] * 3 + 2);

                tris.Add(i * 3);
                tris.Add(i * 3 + 1);
                tris.Add(i * 3 + 2);

                verts.Add(ActiveMeshData.verts[ActiveMeshData.tris[k]]);
                verts.Add(ActiveMeshData.verts[ActiveMeshData.tris[k1]]);
                verts.Add(ActiveMeshData.verts[ActiveMeshData.tris[k2]]);

                norms.Add(normals[ActiveMeshData.tris[k]]);
                norms.Add(normals[ActiveMeshData.tris[k1]]);
                norms.Add(normals[ActiveMeshData.tris[k2]]);

                // When the mesh has no UVs, nothing is added and _uvs comes back empty.
                if (ActiveMeshData.hasUVs)
                {
                    uvs.Add(ActiveMeshData.uvs[ActiveMeshData.tris[k]]);
                    uvs.Add(ActiveMeshData.uvs[ActiveMeshData.tris[k1]]);
                    uvs.Add(ActiveMeshData.uvs[ActiveMeshData.tris[k2]]);
                }

            }

            // With tags on but no matching triangle, all four arrays are empty and the result is
            // still true.
            _vertices = verts.ToArray();
            _triangles = tris.ToArray();
            _uvs = uvs.ToArray();
            _normals = norms.ToArray();

            return true;
        }
    }
}
