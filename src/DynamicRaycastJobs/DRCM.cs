using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Runtime.InteropServices;
using System;
using UnityEngine.Rendering;
using UnityEngine.Jobs;
using UnityEngine.Assertions;
using Unity.Collections;
using Unity.Burst;
using Unity.Mathematics;
using Unity.Jobs;
using float3 = Unity.Mathematics.float3;

namespace DynamicRaycastJobs
{
    [System.Serializable]
    [ExecuteInEditMode]
    [DisallowMultipleComponent]
    /// <summary>
    /// Base class which is used for keeping triangle/vertex data of meshes and also is able to perform a RayCast operation against itself.
    /// (Do not use for Animated Characters! The character is split into multiple meshes and you will not be able to test intersections.
    /// Use DynamicRaycastManager instead.)
    /// </summary>
    public class DRCM : MonoBehaviour
    {
        [SerializeField]
        [Tooltip(
           "Most of the time you will keep this turned on. Basically, when on, it does not allow the vertices to be transformed more than once if for example multiple players call Raycast() in the same frame. Turn off only if you need to move an object in space and test for intersection multiple times per frame.\n\nOn - object is transformed only once per frame.\nOff - object is transformed on every Raycast() call in a given frame.\n")]
        protected bool bTransformOnce = true;

        [Tooltip("Default is \"default\". Usually you will not want to change this value. It is suitable for some custom objects grouping.\nLet's say you have some type of objects logically grouped, and you want to be able to raycast against that group only.\nYou just set their GroupID to the same value and use the RayCast variant which takes an array of string values same as the groupIDs you want to raycast against. This array should contain all the group values you want to test against.")]
        public string DRCGroupID = "default";
        [SerializeField]
        [Tooltip(
            "In general this option should stay enabled. Disable only if you need which will test the object no matter if the ray intersects the AABB or not!")]
        protected bool aabbIntersectionTest = true;

        /*  PRIVATE VARIABLES */
        private bool bActiveAndEnabled = true;

        //TEMPORAL ONES
        public Mesh originalMesh;
        /// <summary>
        /// Same as the name of the component suggests, excludes the object from the system. Simple exclusion will not work if objects are
        /// already added to the system so use ExcludeObject() instead.
        /// </summary>
        [Tooltip("When set to true the object is ignored. Set to false to be able to test it for intersections.")]
        public bool excludeFromSystem;
        /// <summary>
        /// Cleared by the update coroutine once per frame, just after its yield.
        /// </summary>
        protected bool bTransformed = false;

        //manager data
        [NonSerialized]
        public ObjectType objectType;

        [Tooltip(
            "The Renderer component of the original mesh. It is cached because it's transform is used for transforming the vertices and for optimization, as well in case you want to have quick access to it instead of searching it in the hierarchy.")]
        public Renderer renderComponent;

        [Tooltip(
           "For the Root Transform you can load whatever tranform you want but the idea is to represent the actual root of the Character. Basicly because you attach most of the controlling scripts on the root object. This way you will have quick access to it.")]
        public Transform rootTransform;

        //need to know if the object is intilized(has meshData)

        [SerializeField]
        protected bool initialized;

        protected ObjectMemory oM;

        [SerializeField]
        public DRCMO meshObject;

        [SerializeField]
        DRCMD activeMeshData;

        //LOD related
        public bool useLODs = false;
        [SerializeField]
        public DRCLOD cullObject;
        bool toSwapLODMesh = false;
        public int activeLODID = 0;

        protected bool isUpdating = false;

        //temp
        Vector3 v0;
        /// <summary>
        /// v0 to v2 and the d values are scratch storage for Barycentric, kept as fields rather
        /// than locals.
        /// </summary>
        Vector3 v1;
        Vector3 v2;
        float d00, d01, d11, d20, d21, denom;


        public bool Initialized
        {
            get { return initialized; }
            set { initialized = value; }
        }

        void Awake()
        {
            // Runs on every load, so the serialized initialized value never carries over;
            // initialization has to be redone each time.
            Initialized = false;
        }

        void OnEnable()
        {
            bActiveAndEnabled = true;

            // Culling state left from before is released before LODs are set up again.
            if (cullObject != null)
            {
                cullObject.CleanUp();
            }

            if (useLODs)
            {
                InitCullObject();
            }

            if (isUpdating)
            {
                // Started by name because StopCoroutine(string) stops only coroutines started with
                // the string overload. Restarting begins from the top. PauseUpdate leaves
                // isUpdating set, so a component disabled while updating restarts here; StopUpdate
                // clears it and prevents that.
                StartCoroutine("update");
            }
        }

        void OnDisable()
        {
            if (cullObject != null)
            {
                cullObject.CleanUp();
            }

            bActiveAndEnabled = false;

            if (isUpdating)
            {
                PauseUpdate();
            }
        }

        public virtual void OnDestroy()
        {
            if (isUpdating)
            {
                StopUpdate();
            }

            DRCS.Remove(this);

            if (cullObject != null)
            {
                cullObject.CleanUp();
            }
        }

        public void RemoveComponent()
        {
            Destroy(this);
        }

        /// <summary>
        /// IENumerator function that contains frame update related logic needed for the LOD system working. Every frame the CullingGroup is updated
        /// resulting in changing the mesh to use for intersection testing.
        /// </summary>
        /// <returns></returns>
        protected IEnumerator update()
        {
            if (isUpdating == false)
            {
                isUpdating = true;
            }
            // Per frame: culling update, yield, then bTransformed is cleared and any pending mesh
            // swap applied.
            while (true)
            {
                if (bActiveAndEnabled)
                {
                    UpdateCullGroup();
                }

                yield return null;

                if (bTransformed)
                {
                    bTransformed = false;
                }
                if (useLODs)
                {
                    if (toSwapLODMesh)
                    {
                        // The rendered mesh is swapped here, a frame after OnLODChanged flags it,
                        // always to cullObject.currentLOD_ID. A forced intersection slot therefore
                        // never changes what is rendered.
                        if (renderComponent as SkinnedMeshRenderer)
                        {
                            (renderComponent as SkinnedMeshRenderer).sharedMesh = meshObject.MeshData[cullObject.currentLOD_ID].meshV;
                        }
                        else if (renderComponent as MeshRenderer)
                        {
                            renderComponent.GetComponent<MeshFilter>().sharedMesh = meshObject.MeshData[cullObject.currentLOD_ID].meshV;
                        }

                        toSwapLODMesh = false;
                    }
                }
            }
        }

        //ray casts
        /// <summary>
        /// This version of the RayCast is the fastest one. Just returns a boolean and takes the amount of data as an input parameter.
        /// It is the fastest because it doesn't need to return the triangle index, the barycentric coordinates and other additional data.
        /// </summary>
        /// <param name="_ray"> The DRCRay struct, containing origin and direction of the casted ray. </param>
        /// <param name="distance"> The length of the ray in meters. </param>
        public virtual bool RayCastFast(DRCRay _ray, float distance)
        {
            // Base versions log an error and return false; types that support the query override
            // them.
            Debug.LogError("DRCS.WARNING: This function is not implemented for that object!", transform);
            return false;
        }

        /// <summary>
        /// Returns if the ray hits an object and provides the full hit information as an output parameter. Make sure you only use it if you need 
        /// the provided data(it's the slower RayCast to use for intersection testing). If all you need is yes/no then use the RayCastFast instead. 
        /// </summary>
        /// <param name="ray"> The DRCRay struct, containing origin and direction of the casted ray. </param>
        /// <param name="distance"> The length of the ray in meters. </param>
        /// <param name="hitInfo"> Passing as reference the DRCHitInfo instance, which will be populated with info after the ray hits an object. </param>
        public virtual bool RayCast(DRCRay ray, float distance, ref DRCHitInfo hitInfo)
        {
            Debug.LogError("DRCS.WARNING: This function is not implemented for that object!", transform);
            return false;
        }

        /// <summary>
        /// Performs a Swept Sphere against the object it's called on. It is a little bit slower because it performs at least 2 RayCast operations depending on it's travel distance and speed.
        /// Arguments for radius, old and current position are needed because the ray used for casting is calculated internaly, so no need to provide it.
        /// </summary>
        /// <param name="radius"> The radius in meters of the sphere to cast. </param>
        /// <param name="oldPosition"> The old position of the sphere. In most cases when you call it for position you already know the current position and how much the sphere has moved 
        /// since it was casted the last time. Just pass the position where it was casted last. If doing it first time in your loop just use the currentPosition variable. </param>
        /// <param name="currentPosition"> The current position of the sphere. Doing a simple transform.position is enough. </param>
        /// <param name="hitInfo"> Passing as reference the DRCHitInfo instance, which will be populated with info after the ray hits an object.</param>
        public virtual bool SphereCast(float radius, Vector3 oldPosition, Vector3 currentPosition, ref DRCHitInfo hitInfo)
        {
            Debug.LogError("DRCS.WARNING: This function is not implemented for that bject!", transform);
            return false;
        }

        public virtual void OverlapSphere(Vector3 sphereCenter, float sphereRadius, ref List<DRCM> overlappedObjects, bool includeExcludedObjects, bool testTriangleMesh)
        {

        }

        /// <summary>
        /// Customized version of the Box Overlap test, i.e. it tests objects from the dynamic raycasting system against the box. It only returns the hitpoints and the overlapped objects.
        /// Pass the overlappedObject list as reference. It does not take a position for the box, because we use OBB.mPos instead. May use Quaternion boxOrientation instead of
        /// OBB.mOrientation, but multiplying is done inside C# instead of inside Jobs.
        /// </summary>
        /// <param name="obb"></param>
        /// <param name="boxOrientation"></param>
        /// <param name="overlappedObject"></param>
        /// <param name="includeExcludedObjects"></param>
        /// <param name="testTriangleMesh"></param>
        public virtual void OverlapBox(ref OBB obb, Quaternion boxOrientation, ref List<DRCM> overlappedObject, bool includeExcludedObjects, bool testTriangleMesh)
        {

        }

        /// <summary>
        /// Tests against two oriented bounding boxes to see if they intersect geometrically.
        /// </summary>
        /// <param name="a"> Object A defined as OBB. </param>
        /// <param name="b"> Object B defined as OBB. </param>
        public static bool OverlapOBBOBB(ref OBB a, ref OBB b)
        {
            // Separating-axis test over 15 axes: the three d directions of each box and their nine
            // pairwise cross products. It returns false at the first axis on which the distance
            // between the boxes exceeds the sum of their projected sizes, and true only if none
            // does. Each box's d vectors must be unit length and mutually perpendicular for rot to
            // act as a rotation.
            float ra, rb;
            Matrix4x4 rot = new Matrix4x4();
            Matrix4x4 absRot = new Matrix4x4();
            Vector3 t;

            //calc the matrix which transforms boxB space into boxA local space
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    rot[i, j] = Vector3.Dot(a.d[i], b.d[j]);
                }
            }

            //calc the yranslation

            t = b.c - a.c;
            // t is b.c - a.c re-expressed in a's d basis, so every later test works in a's frame.
            t = new Vector3(Vector3.Dot(t, a.d[0]), Vector3.Dot(t, a.d[1]), Vector3.Dot(t, a.d[2]));

            //computing the abs matrix of the rot and adding epsilon to account for paralel edges
            //i.e. cross product of vectors parallel to these edges
            //which is 0 vectors
            for (int i = 0; i < 3; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    absRot[i, j] = Mathf.Abs(rot[i, j]) + Mathf.Epsilon;
                }
            }

            //seeing if axes of A are a seperating axes

            for (int i = 0; i < 3; i++)
            {
                // On a's own axis i, a projects to just a.e[i]. b's projection sums its e values
                // weighted by absRot row i.
                ra = a.e[i];
                rb = b.e[0] * absRot[i, 0] + b.e[1] * absRot[i, 1] + b.e[2] * absRot[i, 2];
                if (Mathf.Abs(t[i]) > ra + rb)
                {
                    return false;
                }
            }

            //seeing if axes of B are a seperating axes

            for (int i = 0; i < 3; i++)
            {
                ra = a.e[0] * absRot[0, i] + a.e[1] * absRot[1, i] + a.e[2] * absRot[2, i];
                rb = b.e[i];

                // For b's axis i, the offset is carried into b's frame through column i of rot.
                if (Mathf.Abs(t[0] * rot[0, i] + t[1] * rot[1, i] + t[2] * rot[2, i]) > ra + rb)
                {
                    return false;
                }
            }

            //seeing if the cross product of axis is a seperating axis
            //check the 9 seperating axes of the form Ai * Bj

            //test the Axis a0 = Cross(b0, a0)
            ra = a.e[1] * absRot[2, 0] + a.e[2] * absRot[1, 0];
            // Each cross axis is tested from rot alone without building the axis. For A0 x B0 the
            // offset projects to t[2] * rot[1,0] - t[1] * rot[2,0].
            rb = b.e[1] * absRot[0, 2] + b.e[2] * absRot[0, 1];
            if (Mathf.Abs(t[2] * rot[1, 0] - t[1] * rot[2, 0]) > ra + rb)
            {
                return false;
            }

            //test the Axis a1 = Cross(b1, a0)
            ra = a.e[1] * absRot[2, 1] + a.e[2] * absRot[1, 1];
            rb = b.e[0] * absRot[0, 2] + b.e[2] * absRot[0, 0];
            if (Mathf.Abs(t[2] * rot[1, 1] - t[1] * rot[2, 1]) > ra + rb)
            {
                return false;
            }

            //test the Axis a2 = Cross(b2, a0)
            ra = a.e[1] * absRot[2, 2] + a.e[2] * absRot[1, 2];
            rb = b.e[0] * absRot[0, 1] + b.e[1] * absRot[0, 0];
            if (Mathf.Abs(t[2] * rot[1, 2] - t[1] * rot[2, 2]) > ra + rb)
            {
                return false;
            }

            //test the Axis a3 = Cross(b0, a1)
            ra = a.e[0] * absRot[2, 0] + a.e[2] * absRot[0, 0];
            rb = b.e[1] * absRot[1, 2] + b.e[2] * absRot[1, 1];
            if (Mathf.Abs(t[0] * rot[2, 0] - t[2] * rot[0, 0]) > ra + rb)
            {
                return false;
            }

            //test the Axis a4 = Cross(b1, a1)
            ra = a.e[0] * absRot[2, 1] + a.e[2] * absRot[0, 1];
            rb = b.e[0] * absRot[1, 2] + b.e[2] * absRot[1, 0];
            if (Mathf.Abs(t[0] * rot[2, 1] - t[2] * rot[0, 1]) > ra + rb)
            {
                return false;
            }

            //test the Axis a5 = Cross(b2, a1)
            ra = a.e[0] * absRot[2, 2] + a.e[2] * absRot[0, 2];
            rb = b.e[0] * absRot[1, 1] + b.e[1] * absRot[1, 0];
            if (Mathf.Abs(t[0] * rot[2, 2] - t[2] * rot[0, 2]) > ra + rb)
            {
                return false;
            }

            //test the Axis a6 = Cross(b0, a2)
            ra = a.e[0] * absRot[1, 0] + a.e[1] * absRot[0, 0];
            rb = b.e[1] * absRot[2, 2] + b.e[2] * absRot[2, 1];
            if (Mathf.Abs(t[1] * rot[0, 0] - t[0] * rot[1, 0]) > ra + rb)
            {
                return false;
            }

            //test the Axis a7 = Cross(b1, a2)
            ra = a.e[0] * absRot[1, 1] + a.e[1] * absRot[0, 1];
            rb = b.e[0] * absRot[2, 2] + b.e[2] * absRot[2, 0];
            if (Mathf.Abs(t[1] * rot[0, 1] - t[0] * rot[1, 1]) > ra + rb)
            {
                return false;
            }

            //test the Axis a8 = Cross(b2, a2)
            ra = a.e[0] * absRot[1, 2] + a.e[1] * absRot[0, 2];
            rb = b.e[0] * absRot[2, 1] + b.e[1] * absRot[2, 0];
            if (Mathf.Abs(t[1] * rot[0, 2] - t[0] * rot[1, 2]) > ra + rb)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The actual RayTriangle intersection. Used the Moller-Trumbore function. It's faster than Badouel's edge-function version.
        /// Returns a bool if it passed an intersection test after it's barycentric coordinates have been matched against the triangle.
        /// </summary>
        /// <param name="ray"> The ray in global space as origin and direction (the minimal amount of data). </param>
        /// <param name="v0"> Triangle vertex in global space. </param>
        /// <param name="v1"> Triangle vertex in global space. </param>
        /// <param name="v2"> Triangle vertex in global space. </param>
        /// <param name="distance"> The length of the ray in meters. </param>
        public static bool RayTriangleIntersect(DRCRay ray, float3 v0, float3 v1, float3 v2, float distance)
        {
            float3 e0 = v0 - ray.origin;
            float3 e1 = v1 - ray.origin;
            float3 e2 = v2 - ray.origin;
            float3 u = math.cross(e0, e1);
            float3 v = math.cross(e1, e2);
            float3 w = math.cross(e2, e0);

            float r = math.dot(ray.direction, u);
            float s = math.dot(ray.direction, v);
            float t = math.dot(ray.direction, w);

            // All three triple products at or below zero means the ray's line passes through the
            // triangle, or touches an edge or vertex, with the vertices winding one way as seen
            // from the origin. With b < 0 below, only hits approached from the side the normal
            // faces, with the ray heading into the plane, pass.
            if (s <= 0 && r <= 0 && t <= 0)
            {
                // The normal follows the v0, v1, v2 winding; swapping two vertices flips which
                // side counts as the front.
                Vector3 n = math.normalize(math.cross(math.normalize(v1 - v0), math.normalize(v2 - v0)));

                float dist, b, a;
                float3 ee = ray.origin - v0;
                b = -math.dot(n, ee);

                a = math.dot(n, ray.direction);


                // dist is in multiples of ray.direction's length, and positive for an accepted hit
                // since b and a are both negative. Example: origin 2 above the plane along the
                // normal, direction straight down: b = -2, a = -1, dist = 2.
                dist = b / a;
                float3 pt = ray.origin + ray.direction * dist;

                // Reach is checked as the Euclidean distance from the origin to the hit point, so
                // distance limits it in world units whatever the direction's length.
                if (b < 0 && math.distance(ray.origin, pt) <= distance)
                {
                    return true;
                }
            }

            return false;
        }

        #region AABBSweptSphereTest

        public static bool AABBSweptSphereIntersect(float radius, Vector3 C0, Vector3 C1, Bounds b, out Vector3 hitPoint)
        {
            // Growing the box by the radius on every axis turns the swept sphere into a ray
            // against a larger box. The grown box keeps square corners, so near edges and corners
            // it is larger than the rounded shape. Example: extents (1, 1, 1) with radius 0.5
            // become (1.5, 1.5, 1.5). Bounds is a struct, so the caller's value is untouched.
            Vector3 extents = b.extents;
            for (int i = 0; i < 3; i++)
            {
                extents[i] += radius;
            }
            b.extents = extents;

            Vector3 min = b.min;
            Vector3 max = b.max;

            Ray r = new Ray();
            r.origin = C0;
            r.direction = (C1 - C0).normalized;

            Vector3 invR = new Vector3(1f / r.direction.x, 1f / r.direction.y, 1f / r.direction.z);

            float t1, t2, t3, t4, t5, t6;
            t1 = (min.x - r.origin.x) * invR.x;
            t2 = (max.x - r.origin.x) * invR.x;
            t3 = (min.y - r.origin.y) * invR.y;
            t4 = (max.y - r.origin.y) * invR.y;
            t5 = (min.z - r.origin.z) * invR.z;
            t6 = (max.z - r.origin.z) * invR.z;

            // t7 is the latest slab entry and t8 the earliest slab exit. The ray meets the box
            // only when t7 <= t8 and the exit is not behind the origin.
            float t7 = Mathf.Max(Mathf.Max(Mathf.Min(t1, t2), Mathf.Min(t3, t4)), Mathf.Min(t5, t6));
            float t8 = Mathf.Min(Mathf.Min(Mathf.Max(t1, t2), Mathf.Max(t3, t4)), Mathf.Max(t5, t6));

            hitPoint = Vector3.zero;

            if (t8 < 0)
                return false;

            if (t7 > t8)
                return false;

            hitPoint = r.origin + (r.direction * t7);

            // A hit counts only when the entry point lies within this step's travel, closer to C0
            // than C1 is. On a hit the swept segment is drawn for 10 seconds.
            if ((hitPoint - r.origin).sqrMagnitude < (C1 - C0).sqrMagnitude)
            {
                Debug.DrawLine(C0, C1, Color.blue, 10);
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion AABBSweptSphereTest
        #region AABBTriangleIntersectionTest

        /// <summary>
        /// Tests triangle against an AABB for intersection. Returns true if triangle intersects.
        /// </summary>
        /// <param name="bounds"> AABB in world space to test against.</param>
        /// <param name="p0"> Triangle vertex position in world space.</param>
        /// <param name="p1"> Triangle vertex position in world space.</param>
        /// <param name="p2"> Triangle vertex position in world space.</param>
        public static bool AABBIntersectTriangle(Bounds bounds, Vector3 p0, Vector3 p1, Vector3 p2)
        {
            // Three stages, cheapest first: a vertex inside the box, a triangle edge crossing the
            // box, then a box edge crossing the triangle. Any one of them is enough.
            if (bounds.Contains(p0))
            {
                return true;
            }
            if (bounds.Contains(p1))
            {
                return true;
            }

            if (bounds.Contains(p2))
            {
                return true;
            }

            Ray r;
            float distance = float.MaxValue;
            Vector3 d;

            d = p1 - p0;
            r = new Ray(p0, d.normalized);
            // Each edge starts at a vertex already known to be outside the box, so the returned
            // distance is to the entry point. Comparing it with the edge length excludes entries
            // beyond the edge's far end.
            if (bounds.IntersectRay(r, out distance))
            {
                if (distance <= d.magnitude)
                {
                    return true;
                }
            }

            distance = float.MaxValue;
            d = p2 - p1;
            r = new Ray(p1, d.normalized);
            if (bounds.IntersectRay(r, out distance))
            {
                if (distance <= d.magnitude)
                {
                    return true;
                }
            }
            distance = float.MaxValue;
            d = p0 - p2;
            r = new Ray(p2, d.normalized);
            if (bounds.IntersectRay(r, out distance))
            {
                if (distance <= d.magnitude)
                {
                    return true;
                }
            }

            Vector3 e0, e1;
            e0 = p1 - p0;
            e1 = p2 - p0;
            Vector3 N;
            float d0;

            N = Vector3.Cross(e0, e1);
            d0 = Vector3.Dot(p0, N);
            // Walks the 12 box edges. Bits 0, 1 and 2 of corner i select max x, y and z. For each
            // axis j whose bit is clear, the edge runs to the corner with that bit set. Corner 7
            // has every bit set and starts no edge, so i stops at 6. Example: i = 0, j = 0 is the
            // edge from min to (max.x, min.y, min.z).
            for (int i = 0; i < 7; i++)
            {
                for (int j = 0; j < 3; j++)
                {
                    if (((i & (1 << j))) > 0)
                        continue;
                    Vector3 test1 = new Vector3((i & 1) == 1 ? bounds.max.x : bounds.min.x,
                        (i & 2) == 2 ? bounds.max.y : bounds.min.y,
                        (i & 4) == 4 ? bounds.max.z : bounds.min.z);
                    Vector3 test2 = test1;
                    test2[j] = bounds.max[j];
                    // Only edges whose ends lie on opposite sides of the triangle's plane can
                    // cross it. Mathf.Sign returns 1 for 0, so an end lying exactly on the plane
                    // counts with the positive side.
                    if (Mathf.Sign(Vector3.Dot(test1, N) - d0) != Mathf.Sign(Vector3.Dot(test2, N) - d0))
                    {
                        Vector3 d2;
                        d2 = test2 - test1;
                        r = new Ray(test1, d2.normalized);

                        // RayTriangleIntersect is one-sided, so a crossing counts only when the
                        // edge, run from test1 toward test2, meets the triangle from the side its
                        // normal faces.
                        if (RayTriangleIntersect(new DRCRay(r), p0, p1, p2, d2.magnitude))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }
        #endregion AABBTriangleIntersectTest
        //mostly used for testing purposes
        public static void ClosestPointToTriangle(Vector3 sourcePoint, Vector3 p0, Vector3 p1, Vector3 p2, out Vector3 hitPoint)
        {
            // Works on the point p0 + v * ab + w * ac. denom is |ab x ac| squared, zero for a
            // degenerate triangle, and v and w start as the projection's parameters scaled by
            // denom. The branches find whether the projection is inside, beyond an edge or past a
            // corner, and clamp v and w onto the nearest edge or corner.
            Vector3 ab = p1 - p0;
            Vector3 ac = p2 - p0;
            Vector3 ap = p0 - sourcePoint;
            float d1 = Vector3.Dot(ab, ab);
            float d2 = Vector3.Dot(ab, ac);
            float d3 = Vector3.Dot(ac, ac);
            float d4 = Vector3.Dot(ab, ap);
            float d5 = Vector3.Dot(ac, ap);
            float denom = d1 * d3 - d2 * d2;
            float v = d2 * d5 - d3 * d4;
            float w = d2 * d4 - d1 * d5;
            // v + w < denom puts the projection on p0's side of edge p1-p2. Example: p0 = (0,0,0),
            // p1 = (1,0,0), p2 = (0,1,0), source (0.25, 0.25, 1): d1 = d3 = 1, d2 = 0, d4 = d5 =
            // -0.25, denom = 1, v = w = 0.25. The interior branch then gives (0.25, 0.25, 0).
            if (v + w < denom)
            {
                if (v < 0.0f)
                {
                    if (w < 0.0f)
                    {
                        if (d4 < 0.0f)
                        {
                            v = -d4 / d1;
                            v = v < 0.0f ? 0.0f : v;
                            v = v > 1.0f ? 1.0f : v;
                            w = 0.0f;
                        }
                        else
                        {
                            v = 0.0f;
                            w = -d5 / d3;
                            w = w < 0.0f ? 0.0f : w;
                            w = w > 1.0f ? 1.0f : w;
                        }
                    }
                    else
                    {
                        v = 0.0f;
                        w = -d5 / d3;
                        w = w < 0.0f ? 0.0f : w;
                        w = w > 1.0f ? 1.0f : w;
                    }
                }
                else if (w < 0.0f)
                {
                    v = -d4 / d1;
                    v = v < 0.0f ? 0.0f : v;
                    v = v > 1.0f ? 1.0f : v;
                    w = 0.0f;
                }
                else
                {
                    float invDenom = 1.0f / denom;
                    v *= invDenom;
                    w *= invDenom;
                }
            }
            else
            {
                if (v < 0.0f)
                {
                    float temp0 = d2 + d4;
                    float temp1 = d3 + d5;
                    if (temp1 > temp0)
                    {
                        float numer = temp1 - temp0;
                        // denom2 is |p2 - p1| squared, since d1 - 2 * d2 + d3 = |ac - ab| squared.
                        // With w = 1 - v the result is p2 + v * (p1 - p2), a point on edge p1-p2.
                        float denom2 = d1 - 2 * d2 + d3;
                        v = numer / denom2;
                        v = v < 0.0f ? 0.0f : v;
                        v = v > 1.0f ? 1.0f : v;
                        w = 1 - v;
                    }
                    else
                    {
                        w = -d5 / d3;
                        w = w < 0.0f ? 0.0f : w;
                        w = w > 1.0f ? 1.0f : w;
                        v = 0.0f;
                    }
                }
                else if (w < 0.0f)
                {
                    if ((d1 + d4) > (d2 + d5))
                    {
                        float numer = d3 + d5 - d2 - d4;
                        float denom2 = d1 - 2 * d2 + d3;
                        v = numer / denom2;
                        v = v < 0.0f ? 0.0f : v;
                        v = v > 1.0f ? 1.0f : v;
                        w = 1 - v;
                    }
                    else
                    {
                        v = -d5 / d3;
                        v = v < 0.0f ? 0.0f : v;
                        v = v > 1.0f ? 1.0f : v;
                        w = 0.0f;
                    }
                }
                else
                {
                    float numer = d3 + d5 - d2 - d4;
                    float denom2 = d1 - 2 * d2 + d3;
                    v = numer / denom2;
                    v = v < 0.0f ? 0.0f : v;
                    v = v > 1.0f ? 1.0f : v;
                    w = 1 - v;
                }
            }
            hitPoint = p0 + (ab * v) + (ac * w);
        }

        /// <summary>
        /// Finds the closest point on a triangle relative to a given point (used for swept sphere intersections).
        /// From the book "Real-Time Collision Detection" (page137).
        /// </summary>
        /// <param name="p"> The point to test against the triangle. </param>
        /// <param name="a"> Position of one of the triangle vertices. </param>
        /// <param name="b"> Position of one of the triangle vertices. </param>
        /// <param name="c"> Position of one of the triangle vertices. </param>
        /// <param name="hitPoint"> The hit point on the triangle to get relative to the given point. </param>
        public static void ClosestPointToTriangle2(Vector3 p, Vector3 a, Vector3 b, Vector3 c, out Vector3 hitPoint)
        {
            // Regions are tested in order: vertex a, vertex b, edge ab, vertex c, edge ac, edge
            // bc, then the interior; the first region holding p's projection returns. Example: a =
            // (0,0,0), b = (1,0,0), c = (0,1,0), p = (2,-1,0). d1 = 2 and d2 = -1 rule out a; then
            // d3 = 1 and d4 = -1 put p in b's region, and the result is b.
            Vector3 ab = b - a;
            Vector3 ac = c - a;
            Vector3 ap = p - a;

            float d1 = ab.x * ap.x + ab.y * ap.y + ab.z * ap.z;
            float d2 = ac.x * ap.x + ac.y * ap.y + ac.z * ap.z;
            if (d1 <= 0.0f && d2 <= 0.0f)
            {
                hitPoint = a;
                return;
            }

            Vector3 bp = p - b;
            float d3 = ab.x * bp.x + ab.y * bp.y + ab.z * bp.z;
            float d4 = ac.x * bp.x + ac.y * bp.y + ac.z * bp.z;

            if (d3 >= 0.0f && d4 <= d3)
            {
                hitPoint = b;
                return;
            }

            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0.0f && d1 >= 0.0f && d3 <= 0.0f)
            {
                float v = d1 / (d1 - d3);
                hitPoint = a + (v * ab);
                return;
            }

            Vector3 cp = p - c;
            float d5 = ab.x * cp.x + ab.y * cp.y + ab.z * cp.z;
            float d6 = ac.x * cp.x + ac.y * cp.y + ac.z * cp.z;
            if (d6 >= 0.0f && d5 <= d6)
            {
                hitPoint = c;
                return;
            }

            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0.0f && d2 >= 0.0f && d6 <= 0.0f)
            {
                float w = d2 / (d2 - d6);
                hitPoint = a + (w * ac);
                return;
            }

            float va = d3 * d6 - d5 * d4;
            if (va <= 0.0f && (d4 - d3) >= 0.0f && (d5 - d6) >= 0.0f)
            {
                float w = (d4 - d3) / ((d4 - d3) + (d5 - d6));
                hitPoint = b + w * (c - b);
                return;
            }

            // va, vb and vc are proportional to the barycentric weights of a, b and c, so dividing
            // by their sum normalises them.
            float den = 1.0f / (va + vb + vc);
            float v2 = vb * den;
            float w2 = vc * den;
            hitPoint = a + (ab * v2) + (ac * w2);
        }

        /// <summary>
        /// Clamps the hitpoint to the ray's direction.
        /// </summary>
        /// <param name="hitPoint"> The hitpoint(usually we use the one from triangle point) </param>
        /// <param name="ray"> The ray on which to clamp our hitpoint </param>
        public static Vector3 ClosestPointToRay(Vector3 hitPoint, Ray ray)
        {
            // Projects onto the infinite line without clamping: a point behind the origin gives a
            // negative distance and a result behind the origin. Ray keeps its direction
            // normalised, so distance is in world units.
            float distance = Vector3.Dot(hitPoint - ray.origin, ray.direction);
            Vector3 newHitPoint = ray.direction * distance;
            return ray.origin + newHitPoint;
        }
#pragma warning disable
        /// <summary>
        /// Weights come out as (x, y, z) for a, b, c: I = a gives (1, 0, 0) and I = b gives (0, 1,
        /// 0). A point off the plane gets the weights of its projection. denom is zero for a
        /// degenerate triangle. Intermediates are instance fields, so overlapping calls on one
        /// instance would share them.
        /// </summary>
        public void Barycentric(Vector3 a, Vector3 b, Vector3 c, Vector3 I, out Vector3 barycentric)
        {
            v0 = b - a;
            v1 = c - a;
            v2 = I - a;
            d00 = Vector3.Dot(v0, v0);
            d01 = Vector3.Dot(v0, v1);
            d11 = Vector3.Dot(v1, v1);
            d20 = Vector3.Dot(v2, v0);
            d21 = Vector3.Dot(v2, v1);
            denom = d00 * d11 - d01 * d01;

            barycentric.y = (d11 * d20 - d01 * d21) / denom;
            barycentric.z = (d00 * d21 - d01 * d20) / denom;
            barycentric.x = 1.0f - barycentric.z - barycentric.y;
        }
#pragma warning restore
        public void ExcludeObject(bool exclude)
        {
            excludeFromSystem = exclude;
        }

        public void PauseUpdate()
        {
            StopCoroutine("update");
        }

        protected void StopUpdate()
        {
            StopCoroutine("update");
            isUpdating = false;
        }

        private IEnumerator ResetTransform()
        {
            yield return null;
            bTransformed = false;
        }

        public virtual bool GetClosestBone(int triangleID, Vector3 baryCentriCoords, out Transform bone)
        {
            Debug.LogError("DRCS.EXCEPTION: The function is not implemented for this object.", transform);
            bone = null;
            return false;
           
        }

        public virtual bool GetPointOnSkinnedMesh(int triangleID, Vector3 baryCentriCoords, out DRCFace face)
        {
            Debug.LogError("DRCS.EXCEPTION: The function is not implemented for this object.", transform);
            face = null;
            return false;
            
        }

        /// <summary>
        /// Function that returns all the vertices and triangles in local space which are not tagged.
        /// </summary>
        /// <param name="tagID"> The id of the mesh from which to get the vertices and triangle info.</param>
        public virtual bool GetTrianglesFromTag(int tagID, out Vector3[] vertices, out int[] triangles, out Vector2[] uvs, out Vector3[] normals)
        {
            vertices = null;
            triangles = null;
            uvs = null;
            normals = null;
            return false;
        }

        public List<int> GetTrignlesWithTag(int meshSlotID)
        {
            if (MeshData != null)
            {
                if (MeshData.MeshData != null)
                {
                    // Returns the slot's own list, not a copy, and null when any level is missing
                    // or the slot is past the end.
                    if (meshSlotID <= MeshData.MeshData.Count - 1)
                    {
                        return MeshData.MeshData[meshSlotID].tags;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Getter and setter for IsActiveAndEnabled bool member. Should this object be tested for intersection or not.
        /// </summary>
        public bool IsActiveAndEnabled
        {
            get { return bActiveAndEnabled; }
            set { bActiveAndEnabled = value; }
        }
        /// <summary>
        /// Reader and writer for aabbIntersectionTest bool member. 
        /// When false - the object will be tested against an object no matter ivide the object is inside of the AABB or not.
        /// When true - the object will be tested for intersection only if it intersects the object's AABB. Default value is true.
        /// </summary>
        public bool TestAABB
        {
            get { return aabbIntersectionTest; }
            set { aabbIntersectionTest = value; }
        }
        /// <summary>
        /// Getter and setter for bTransformOnce bool member. Should the mesh be transformed only once in space or should it transform always when testing intersections.
        /// </summary>
        public bool TransformOnce
        {
            get { return bTransformOnce; }
            set { bTransformOnce = value; }
        }

        #region MESH DATABASE
        public void OnRemoveMeshDataObject()
        {
            // LODs are switched off before meshObject is dropped, since the update coroutine reads
            // meshObject.MeshData for mesh swaps while useLODs is set.
            if (useLODs)
            {
                DisableLODs();

            }
            meshObject = null;
            Initialized = false;
        }

        public void CreateMeshDataInternal()
        {
            if (!originalMesh)
            {
                if (renderComponent as MeshRenderer)
                {
                    if (renderComponent.GetComponent<MeshFilter>().sharedMesh)
                    {
                        originalMesh = renderComponent.GetComponent<MeshFilter>().sharedMesh;
                    }
                    else
                    {
                        Debug.Log("Mesh Filter has no mesh");
                    }
                }
                else if ((renderComponent as SkinnedMeshRenderer).sharedMesh)
                {
                    originalMesh = (renderComponent as SkinnedMeshRenderer).sharedMesh;
                }
                else
                {
                    Debug.Log("Skinned Mesh Renderer has no mesh");
                }
            }


            // Every call creates a new DRCMO and replaces the previous one.
            meshObject = ScriptableObject.CreateInstance<DRCMO>();
            meshObject.InitializeMeshDataInternal(this.name);
            if (originalMesh != null)
            {
                // Slot 0 always exists after this, empty when no mesh was found; ActiveMeshData
                // falls back to index 0.
                meshObject.Add(new DRCMD(0, originalMesh, originalMesh, 10f));
            }
            else
            {
                meshObject.Add(new DRCMD());
            }
        }

        public void CreateMeshDataInternalEmpty(ObjectType type)
        {
            if (!originalMesh)
            {
                if (renderComponent as MeshRenderer)
                {
                    if (renderComponent.GetComponent<MeshFilter>().sharedMesh)
                    {
                        originalMesh = renderComponent.GetComponent<MeshFilter>().sharedMesh;
                    }
                    else
                    {
                        Debug.Log("Mesh Filter has no mesh");
                    }
                }
                else if ((renderComponent as SkinnedMeshRenderer).sharedMesh)
                {
                    originalMesh = (renderComponent as SkinnedMeshRenderer).sharedMesh;
                }
                else
                {
                    Debug.Log("Skinned Mesh Renderer has no mesh");
                }
            }


            // No slot is added here, so ActiveMeshData must not be read until the caller has added
            // slot 0.
            meshObject = ScriptableObject.CreateInstance<DRCMO>();
            meshObject.InitializeMeshDataInternal(this.name);

        }

        public DRCMO MeshData { get { return meshObject; } protected set { meshObject = value; } }

        public void InitTags()
        {
            activeMeshData.InitTags();
        }

        public bool IsUsingTags { get { return activeMeshData.usingTags; } }

        public List<int> TrianglesTags
        {
            get
            {
                // The check reads the cached activeMeshData field, but the value comes from the
                // ActiveMeshData property, which picks its slot independently.
                if (activeMeshData == null)
                {
                    Debug.LogError("Active LOD is null");
                }
                return ActiveMeshData.tags;


            }
            set
            {
                // Object types other than SimpleMesh and RigidMesh ignore the assignment without
                // any message.
                if ((objectType == ObjectType.SimpleMesh) || (objectType == ObjectType.RigidMesh))
                {
                    // The current list is emptied and then replaced by the caller's own list, not
                    // a copy. Anything still holding the old list sees it empty, and later changes
                    // to value show up here.
                    activeMeshData.tags.Clear();
                    activeMeshData.tags = value;
                }
            }
        }

        public void SetLODTriangleTags(int lodID, List<int> _tags)
        {
            if ((objectType == ObjectType.SimpleMesh) || (objectType == ObjectType.RigidMesh))
            {
                if (meshObject != null)
                {
                    if (meshObject.MeshData != null)
                    {
                        if (lodID >= 0 && lodID < meshObject.MeshData.Count)
                        {
                            if (meshObject.MeshData[lodID].tags != null)
                            {
                                // Here the stored list is a copy of _tags. A slot whose tags are
                                // null is left as is, as are an out-of-range lodID and other
                                // object types.
                                meshObject.MeshData[lodID].tags.Clear();
                                meshObject.MeshData[lodID].tags = new List<int>(_tags);
                            }
                        }

                    }
                }
            }
        }
        /// <summary>
        /// Initializes all the MeshData. Readies the object for intersection tests but may take some time for high poly meshes.
        /// </summary>
        public bool UpdateFull()
        {
            // TryInitializeMeshData runs only when the data is not ready yet; MeshData must be
            // non-null.
            if (!MeshData.IsReady && !MeshData.TryInitializeMeshData())
            {
                return false;
            }
            InitCullObject();
            return true;
        }
        /// <summary>
        /// Initializes the DRCLOD cullObject and Distances for the CullingGroup to use.
        /// </summary>
        public void InitCullObject()
        {
            // Camera.main is null when no enabled camera is tagged MainCamera.
            if (cullObject != null)
            {
                cullObject.Init(this, Camera.main);
            }
            else
            {
                cullObject = new DRCLOD(this, meshObject, Camera.main);
            }
            cullObject.SetupLODs();
        }
        /// <summary>
        /// Updates the CullingGroup with new values on rach frame.
        /// </summary>
        public void UpdateCullGroup()
        {
            if (cullObject != null)
            {
                cullObject.UpdateCullGroup();
            }
        }

        public void AddMeshSlot()
        {
            if (meshObject != null)
            {
                meshObject.MeshData.Add(new DRCMD());
                // A single slot gives nothing to switch between, so culling is rebuilt only once a
                // second slot exists.
                if (meshObject.MeshData.Count >= 2)
                {
                    if (useLODs == true)
                    {
                        InitCullObject();
                    }
                }

            }
        }

        public void RemoveMeshSlot(int id)
        {
            if (meshObject != null)
            {
                if (meshObject.MeshData != null)
                {
                    if (meshObject.MeshData.Count >= id)
                    {
                        meshObject.MeshData.RemoveAt(id);
                        // Culling is rebuilt so its LOD set matches the slots that remain.
                        if (useLODs && cullObject != null)
                        {
                            InitCullObject();
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Starts using the LOD system. Initializes CullingGroup data.
        /// </summary>
        public void EnableLODs()
        {
            if (cullObject != null)
            {
                cullObject.cullGroup = new CullingGroup();
                cullObject.CleanUp();
            }
            useLODs = true;
            cullObject = new DRCLOD(this, meshObject, Camera.main);
            // InitCullObject finds the fresh object non-null, so Init runs again with Camera.main
            // before SetupLODs.
            InitCullObject();
        }
        /// <summary>
        /// Since it's used only for a LOD system it stops using the system and cleans LODGroup and CullingGroup.
        /// </summary>
        public void DisableLODs()
        {
            // originalMesh goes back on the renderer, replacing any swapped-in LOD mesh, before
            // culling is torn down. Nothing is restored while originalMesh is unset.
            if (renderComponent as MeshRenderer)
            {
                if (originalMesh)
                {
                    if (renderComponent.GetComponent<MeshFilter>().sharedMesh != originalMesh)
                    {
                        renderComponent.GetComponent<MeshFilter>().sharedMesh = originalMesh;
                    }
                }
            }
            else if (originalMesh)
            {
                if ((renderComponent as SkinnedMeshRenderer).sharedMesh != originalMesh)
                {
                    (renderComponent as SkinnedMeshRenderer).sharedMesh = originalMesh;
                }
            }

            if (cullObject != null)
            {
                cullObject.CleanUp();
            }
            cullObject = null;
            useLODs = false;
        }

        public virtual void OnLODChanged(int _activeLODID)
        {
            // activeMeshData always follows the reported LOD, while activeLODID follows the forced
            // slot when one is set, so the two can name different slots.
            activeMeshData = MeshData.MeshData[_activeLODID];
            if (!cullObject.forceSingleIntersectionSlot)
            {
                activeLODID = _activeLODID;
            }
            else
            {
                activeLODID = (int)cullObject.forcedIntersectionSlotID;
            }
            if (SwapLODMeshes)
            {
                // A swap is queued only when that LOD has a mesh; the update coroutine applies it
                // on the next frame.
                if (meshObject.MeshData[cullObject.currentLOD_ID].meshV)
                {
                    if (SwapLODMeshes)
                    {
                        toSwapLODMesh = true;
                    }
                }
                else
                {
                    Debug.Log("LOD Mesh not loaded");
                }
            }
        }
        /// <summary>
        /// Returns a bool value that tells if the LODs are used, if CullingGroup is initialized, and if meshes swapping is on or off.
        /// </summary>
        public bool SwapLODMeshes
        {
            get
            {
                if (useLODs)
                {
                    if (cullObject != null)
                    {
                        return cullObject.swapLODMeshes;
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// Sets the value of the bool attribute whether the object should swap its active mesh or not.
        /// </summary>
        /// <param name="state">Sets the value to that state</param>
        public bool ToggleSwapLODMeshesOption(bool state)
        {
            
            if (cullObject != null)
            {
                cullObject.swapLODMeshes = state;
                return true;
            }
            return false;
        }
        /// <summary>
        /// A getter to return the forced use of single slot(cause if not forced it uses multiple slots for different LODs).
        /// </summary>
        public bool ForceSingleSlotIntersection
        {
            get
            {
                if (cullObject == null)
                {
                    return false;
                }
                return cullObject.forceSingleIntersectionSlot;
            }
        }
        /// <summary>
        /// Sets the active slot which we use for the RayCasting.
        /// </summary>
        /// <param name="id"></param>
        public bool SetForcedIntersectionSlotID(int id)
        {
            if (cullObject == null)
            {
                return false;
            }

            if (cullObject.forcedIntersectionSlotID < 0 || cullObject.forcedIntersectionSlotID > cullObject.LODsCount)
            {
                cullObject.forcedIntersectionSlotID = 0;
            }
            // id is cast to uint and later used by ActiveMeshData as a MeshData index, so it must
            // be a non-negative index below the slot count.
            cullObject.forcedIntersectionSlotID = (uint)id;
            return true;
        }

        public bool SetLowestLODWhenCulledOption(bool state)
        {
            if (cullObject != null)
            {
                cullObject.lowestLODWhenIsCulled = state;
                return true;
            }
            return false;
        }

        /// <summary>
        /// An internal function to return the count of LODs.
        /// </summary>
        public int LODsCount
        {
            get
            {
                if (cullObject == null)
                {
                    return 0;
                }
                return cullObject.LODsCount;
            }
        }
        /// <summary>
        /// Public function to return the list of LODs.
        /// </summary>
        public List<DRCMD> LODs
        {
            get
            {
                return meshObject.MeshData;
            }
        }

        public DRCMD ActiveMeshData
        {
            get
            {
                // Slot priority: the forced slot, then the culling LOD, then slot 0 when LODs are
                // off. null is returned only when meshObject is null.
                if (useLODs && cullObject != null)
                {
                    if (cullObject.forceSingleIntersectionSlot)
                    {
                        return meshObject.MeshData[(int)cullObject.forcedIntersectionSlotID];
                    }
                    return meshObject.MeshData[cullObject.currentLOD_ID];
                }
                else if (meshObject != null)
                {
                    return meshObject.MeshData[0];
                }
                else
                {
                    return null;
                }
            }
            protected set
            {
                activeMeshData = value;
            }
        }
        #endregion
        #region Utils
        /// <summary>
        /// A static variable used only for grouping the used LODs in arrays. always need to set it to what other scripts might have higher number of LODs otherwise errors..
        /// </summary>
        public static int DRCMaxLODs = 8;

        /// <summary>
        /// Burst Compiled Copy of Matrix4x4.MultiplyPoint3x4.
        /// </summary>
        /// <param name="m">Matrix</param>
        /// <param name="v">Position</param>
        private static float3 MultiplyPoint3x4(float4x4 m, float3 v)
        {
            // float4x4 is column-major: c0 to c2 carry the linear part and c3 the translation. The
            // fourth row is ignored and there is no divide by w, so only affine matrices give the
            // expected result. Example: identity c0 to c2 with c3 = (1, 2, 3, 1) maps (0, 0, 0) to
            // (1, 2, 3).
            float3 v2;
            v2.x = m.c0.x * v.x + m.c1.x * v.y + m.c2.x * v.z + m.c3.x;
            v2.y = m.c0.y * v.x + m.c1.y * v.y + m.c2.y * v.z + m.c3.y;
            v2.z = m.c0.z * v.x + m.c1.z * v.y + m.c2.z * v.z + m.c3.z;
            return v2;
        }
        
        /// <summary>
        /// Returns the min and max vales for the vertices of a Triangle projected on an axis.
        /// </summary>
        private static void Project(float3 v0, float3 v1, float3 v2, float3 axis, out float min, out float max)
        {
            // float.MinValue is the most negative float, not the smallest positive one, so the
            // first dot product always replaces both bounds.
            min = float.MaxValue;
            max = float.MinValue;

            float dt = math.dot(axis, v0);

            if (dt < min)
            {
                min = dt;
            }
            if (dt > max)
            {
                max = dt;
            }

            dt = math.dot(axis, v1);

            if (dt < min)
            {
                min = dt;
            }
            if (dt > max)
            {
                max = dt;
            }

            dt = math.dot(axis, v2);

            if (dt < min)
            {
                min = dt;
            }
            if (dt > max)
            {
                max = dt;
            }
        }

        /// <summary>
        /// Returns min and max vales for OBB vertices projected on an axis
        /// </summary>
        /// <param name="axis">Projection axis</param>
        private static void Project(float3 v0, float3 v1, float3 v2,
            float3 v3, float3 v4, float3 v5, float3 v6, float3 v7, float3 axis, out float min, out float max)
        {
            min = float.MaxValue;
            max = float.MinValue;

            float dt = math.dot(axis, v0);

            if (dt < min)
            {
                min = dt;
            }
            if (dt > max)
            {
                max = dt;
            }

            dt = math.dot(axis, v1);

            if (dt < min)
            {
                min = dt;
            }
            if (dt > max)
            {
                max = dt;
            }

            dt = math.dot(axis, v2);

            if (dt < min)
            {
                min = dt;
            }
            if (dt > max)
            {
                max = dt;
            }

            dt = math.dot(axis, v3);

            if (dt < min)
            {
                min = dt;
            }
            if (dt > max)
            {
                max = dt;
            }

            dt = math.dot(axis, v4);

            if (dt < min)
            {
                min = dt;
            }
            if (dt > max)
            {
                max = dt;
            }

            dt = math.dot(axis, v5);

            if (dt < min)
            {
                min = dt;
            }
            if (dt > max)
            {
                max = dt;
            }

            dt = math.dot(axis, v6);

            if (dt < min)
            {
                min = dt;
            }
            if (dt > max)
            {
                max = dt;
            }

            dt = math.dot(axis, v7);

            if (dt < min)
            {
                min = dt;
            }
            if (dt > max)
            {
                max = dt;
            }
        }

        /// <summary>
        /// Burst compatible version of the closest point on triangle test.
        /// </summary>
        /// <param name="sourcePoint"></param>
        /// <param name="p0"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="hitPoint"></param>
        public static void ClosestPointToTriangle(float3 sourcePoint, float3 p0, float3 p1, float3 p2, out float3 hitPoint)
        {
            // Mirrors the Vector3 overload branch for branch, using Unity.Mathematics so Burst
            // jobs can call it; math.clamp(x, 0, 1) matches the manual clamps there.
            float3 ab = p1 - p0;
            float3 ac = p2 - p0;
            float3 ap = p0 - sourcePoint;

            float d1 = math.dot(ab, ab);
            float d2 = math.dot(ab, ac);
            float d3 = math.dot(ac, ac);
            float d4 = math.dot(ab, ap);
            float d5 = math.dot(ac, ap);
            float denom = d1 * d3 - d2 * d2;
            float v = d2 * d5 - d3 * d4;
            float w = d2 * d4 - d1 * d5;
            if (v + w < denom)
            {
                if (v < 0)
                {
                    if (w < 0)
                    {
                        if (d4 < 0)
                        {
                            v = math.clamp(-d4 / d1, 0, 1);
                            w = 0;
                        }
                        else
                        {
                            v = 0;
                            w = math.clamp(-d5 / d3, 0, 1);
                        }
                    }
                    else
                    {
                        v = 0;
                        w = math.clamp(-d5 / d3, 0, 1);
                    }
                }
                else if (w < 0)
                {
                    v = math.clamp(-d4 / d1, 0, 1);
                    w = 0;
                }
                else
                {
                    float temp = 1 / denom;
                    v *= temp;
                    w *= temp;
                }
            }
            else
            {
                if (v < 0)
                {
                    float temp0 = d2 + d4;
                    float temp1 = d3 + d5;
                    if (temp1 > temp0)
                    {
                        float numer = temp1 - temp0;
                        float denom2 = d1 - 2 * d2 + d3;
                        v = math.clamp(numer / denom2, 0, 1);
                        w = 1 - v;
                    }
                    else
                    {
                        w = math.clamp(-d5 / d3, 0, 1);
                        v = 0;
                    }
                }
                else if (w < 0)
                {
                    if (d1 + d4 > d2 + d5)
                    {
                        float numer = d3 + d5 - d2 - d4;
                        float denom2 = d1 - 2 * d2 + d3;
                        v = math.clamp(numer / denom2, 0, 1);
                        w = 1 - v;
                    }
                    else
                    {
                        v = math.clamp(-d5 / d3, 0, 1);
                        w = 0;
                    }
                }
                else
                {
                    float numer = d3 + d5 - d2 - d4;
                    float denom2 = d1 - 2 * d2 + d3;
                    v = math.clamp(numer / denom2, 0, 1);
                    w = 1 - v;
                }
            }

            hitPoint = p0 + (ab * v) + (ac * w);
        }
        #endregion

        #region Jobs
        /// <summary>
        /// Burst compiled job to transform points by skinned mesh's bones bindpose  
        /// </summary>
        [BurstCompile]
        public struct TransformMesh : IJobParallelFor
        {
            [ReadOnly]
            public NativeArray<float4x4> bones;
            [ReadOnly]
            public NativeArray<float4x4> bindPoses;
            [ReadOnly]
            public NativeArray<BoneWeight> boneWeights;
            [ReadOnly]
            public NativeArray<float3> verts;

            [WriteOnly]
            public NativeArray<float3> vertsTransformed;

            /// <summary>
            /// Linear blend skinning: each influence maps the rest-pose vertex through its bind
            /// pose, then through the current bone matrix, and adds the result scaled by its
            /// weight. bones and bindPoses are indexed by the same bone index, so both arrays must
            /// use one bone order. verts, boneWeights and vertsTransformed must share one length.
            /// </summary>
            public void Execute(int index)
            {
                int id = index;
                BoneWeight bw = boneWeights[id];

                float3 targetVertPos = float3.zero;
                float3 t = float3.zero;

                // Influences at or below 0.00001 are skipped, and the remaining weights are not
                // renormalised. Four such weights drop at most 0.00004 of the blend. A vertex
                // whose weights are all skipped stays at float3.zero.
                if (bw.weight0 > 0.00001f) //BW 1
                {
                    t = MultiplyPoint3x4(bindPoses[bw.boneIndex0], verts[id]);
                    t = MultiplyPoint3x4(bones[bw.boneIndex0], t);
                    targetVertPos += t * bw.weight0;
                }

                if (bw.weight1 > 0.00001f) //BW 2
                {
                    t = MultiplyPoint3x4(bindPoses[bw.boneIndex1], verts[id]);
                    t = MultiplyPoint3x4(bones[bw.boneIndex1], t);
                    targetVertPos += t * bw.weight1;
                }

                if (bw.weight2 > 0.00001f) //BW 3
                {
                    t = MultiplyPoint3x4(bindPoses[bw.boneIndex2], verts[id]);
                    t = MultiplyPoint3x4(bones[bw.boneIndex2], t);
                    targetVertPos += t * bw.weight2;
                }

                if (bw.weight3 > 0.00001f) //BW 4
                {
                    t = MultiplyPoint3x4(bindPoses[bw.boneIndex3], verts[id]);
                    t = MultiplyPoint3x4(bones[bw.boneIndex3], t);
                    targetVertPos += t * bw.weight3;
                }

                vertsTransformed[id] = targetVertPos;
            }
        }



        /// <summary>
        /// Burst compiled version of Physics.RayCast
        /// </summary>
        [BurstCompile]
        public struct RayCastJob : IJob
        {
            [ReadOnly]
            public DRCRay ray;//in
            [ReadOnly]
            public NativeArray<float3> verts;
            [ReadOnly]
            public NativeArray<int> tris;
            [ReadOnly]
            public NativeArray<int> tags;
            [ReadOnly]
            public bool IsUsingTags;

            [WriteOnly]
            public NativeArray<DRCHitInfoJob> hitInfo;//out

            float3 v0, v1, v2;

            float d00, d01, d11, d20, d21, denom;

            public void Execute()
            {
                RayCast();
            }

            public void Barycentric(float3 a, float3 b, float3 c, float3 I, out float3 barycentric)
            {
                v0 = b - a;
                v1 = c - a;
                v2 = I - a;

                d00 = math.dot(v0, v0);
                d01 = math.dot(v0, v1);
                d11 = math.dot(v1, v1);
                d20 = math.dot(v2, v0);
                d21 = math.dot(v2, v1);
                denom = d00 * d11 - d01 * d01;
                barycentric.y = (d11 * d20 - d01 * d21) / denom;
                barycentric.z = (d00 * d21 - d01 * d20) / denom;
                barycentric.x = 1.0f - barycentric.z - barycentric.y;
            }

            private void RayCast()
            {
                // Keeps the nearest hit. A later triangle replaces it only when strictly closer,
                // so on equal distances the first in tris order wins.
                float tClosest = float.MaxValue;
                float3 hitInfo_v0, hitInfo_v1, hitInfo_v2;

                DRCHitInfoJob hi = new DRCHitInfoJob();
                hi.Clear();

                int loopCount = 0;

                for (int j = 0; j < tris.Length; j += 3)
                {
                    if (IsUsingTags == true)
                    {
                        // tags holds one entry per triangle, and loopCount equals j / 3. With
                        // IsUsingTags it must therefore hold at least tris.Length / 3 entries. A
                        // tag of 1 excludes the triangle; any other value is tested. loopCount has
                        // to advance on both paths or later triangles read the wrong tag.
                        if (tags[loopCount] == 1)
                        {
                            loopCount++;
                            continue;
                        }
                    }
                    loopCount++;

                    hitInfo_v0 = verts[tris[j]];
                    hitInfo_v1 = verts[tris[j + 1]];
                    hitInfo_v2 = verts[tris[j + 2]];
                    #region COMPUTE MOLLER-TRUMBORE RayTriangle INTERSECTION

                    float3 r1 = hitInfo_v0 - ray.origin;
                    float3 r2 = hitInfo_v1 - ray.origin;
                    float3 r3 = hitInfo_v2 - ray.origin;
                    float3 u = math.cross(r1, r2);
                    float3 v = math.cross(r2, r3);
                    float3 w = math.cross(r3, r1);

                    float s = math.dot(ray.direction, u);
                    float r = math.dot(ray.direction, v);
                    float t = math.dot(ray.direction, w);

                    // The three products share a sign only when the ray's line passes inside the
                    // triangle. Negative means the vertices wind one way around the line as seen
                    // from the origin. Together with f < 0 below, this keeps only hits approached
                    // from the side the normal faces, with the ray heading into the plane. A
                    // product of exactly zero, a line through an edge or vertex, is rejected here,
                    // while RayTriangleIntersect accepts it.
                    if (s < 0 && r < 0 && t < 0)
                    {

                        float3 N = math.normalize(math.cross(math.normalize(hitInfo_v1 - hitInfo_v0), math.normalize(hitInfo_v2 - hitInfo_v0)));

                        float3 A = ray.origin - hitInfo_v0;


                        float f = -math.dot(N, A);

                        float jk = math.dot(N, ray.direction);



                        // Signed distance to the plane in multiples of the direction's length; f
                        // and jk are both negative for an accepted hit, so dist is positive.
                        // Example: origin 1 above the plane along the normal, direction straight
                        // down: f = -1, jk = -1, dist = 1.
                        float dist = f / jk;
                        float3 pt = ray.origin + ray.direction * dist;


                        // f < 0 means the origin lies on the side the normal points to, so
                        // triangles seen from behind are never reported. This job applies no
                        // maximum distance.
                        if (f < 0)
                        {
                            float3 barycentric = new float3(0, 0, 0);
                            Barycentric(hitInfo_v0, hitInfo_v1, hitInfo_v2, pt, out barycentric);
                            if (dist < tClosest)
                            {
                                tClosest = dist;
                                hi.hitPoint = pt;
                                hi.hitNormal = math.normalize(N);
                                hi.hitDistance = dist;
                                // triangleIndex is the offset of the triangle's first index in
                                // tris, not the triangle number: the third triangle is stored as
                                // 6.
                                hi.triangleIndex = j;
                                hi.barycentricCoordinate = barycentric;
                            }
                        }
                    }
                    #endregion
                }
                // Written once after the loop, whether or not anything was hit; with no hit it
                // holds whatever hi.Clear() set.
                hitInfo[0] = hi;
            }
        }


        [BurstCompile]
        public struct RayCastFastJob : IJob
        {
            [ReadOnly]
            public DRCRay ray;//in
            [ReadOnly]
            public NativeArray<float3> verts;
            [ReadOnly]
            public NativeArray<int> tris;

            [WriteOnly]
            public NativeArray<int> result;//out

            public void Execute()
            {
                // Cleared first so an empty tris or a miss reports 0.
                result[0] = 0;

                #region COMPUTE MOLLER-TRUMBORE RayTriangle INTERSECTION

                float3 hitInfo_v0, hitInfo_v1, hitInfo_v2;

                float3 r1, r2, r3, u, v, w;

                float s, r, t;
                for (int j = 0; j < tris.Length; j += 3)
                {
                    hitInfo_v0 = verts[tris[j]];
                    hitInfo_v1 = verts[tris[j + 1]];
                    hitInfo_v2 = verts[tris[j + 2]];

                    r1 = hitInfo_v0 - ray.origin;
                    r2 = hitInfo_v1 - ray.origin;
                    r3 = hitInfo_v2 - ray.origin;
                    u = math.cross(r1, r2);
                    v = math.cross(r2, r3);
                    w = math.cross(r3, r1);

                    s = math.dot(ray.direction, u);
                    r = math.dot(ray.direction, v);
                    t = math.dot(ray.direction, w);

                    // Same one-sided test as RayCastJob, but tags and distance are ignored. The
                    // loop stops at the first accepted triangle, not the nearest one.
                    if (s < 0 && r < 0 && t < 0)
                    {
                        float3 N = math.normalize(math.cross(math.normalize(hitInfo_v1 - hitInfo_v0), math.normalize(hitInfo_v2 - hitInfo_v0)));

                        float3 A = ray.origin - hitInfo_v0;
                        float f = -math.dot(N, A);

                        float jk = math.dot(N, ray.direction);

                        float dist = f / jk;
                        float3 pt = ray.origin + ray.direction * dist;

                        if (f < 0)
                        {
                            result[0] = 1;
                            break;
                        }
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Burst compiled version of Physics.SphereCast.
        /// </summary>
        [BurstCompile]
        public struct SphereCastJob : IJob
        {
            [ReadOnly]
            public NativeArray<int> tris;
            [ReadOnly]
            public NativeArray<float3> verts;
            [ReadOnly]
            public NativeArray<int> tags;
            [ReadOnly]
            public float3 oldPos;
            [ReadOnly]
            public float3 curPos;
            [ReadOnly]
            public float radius;
            [ReadOnly]
            public bool IsUsingTags;

            [WriteOnly]
            public TriLibCore.General.NativeList<DRCHitInfoJob> drcHitInfos;

            public void Barycentric(float3 a, float3 b, float3 c, float3 I, out float3 barycentric)
            {
                float3 v0, v1, v2;
                v0 = b - a;
                v1 = c - a;
                v2 = I - a;

                float d00, d01, d11, d20, d21, denom;
                d00 = math.dot(v0, v0);
                d01 = math.dot(v0, v1);
                d11 = math.dot(v1, v1);
                d20 = math.dot(v2, v0);
                d21 = math.dot(v2, v1);
                denom = d00 * d11 - d01 * d01;
                barycentric.y = (d11 * d20 - d01 * d21) / denom;
                barycentric.z = (d00 * d21 - d01 * d20) / denom;
                barycentric.x = 1.0f - barycentric.z - barycentric.y;
            }

            public void Execute()
            {
                float3 p0, p1, p2;
                float3 n;
                float radiusSq = radius * radius;
                float3 closestHitPoint;
                int loopCount = 0;

                for (int j = 0; j < tris.Length; j += 3)
                {
                    if (IsUsingTags == true)
                    {
                        if (tags[loopCount] == 1)
                        {
                            loopCount++;
                            continue;
                        }
                    }
                    loopCount++;

                    p0 = verts[tris[j]];
                    p1 = verts[tris[j + 1]];
                    p2 = verts[tris[j + 2]];

                    float3 e0, e1;
                    e0 = p1 - p0;
                    e1 = p2 - p0;

                    // The triangle's plane is n·x + d0 = 0. distO and distC are therefore the
                    // signed distances of the old and current centres, positive on the side the
                    // normal faces.
                    n = math.normalize(math.cross(e0, e1));
                    float d0 = math.dot(n * -1, p0);

                    float distO = math.dot(n, oldPos) + d0;//below
                    float distC = math.dot(n, curPos) + d0;//above

                    closestHitPoint = new float3();
                    // First case: the sphere already reaches the plane at its old position, so the
                    // closest point on the triangle is checked against the radius directly.
                    if (math.abs(distO) <= radius)
                    {
                        ClosestPointToTriangle(oldPos, p0, p1, p2, out closestHitPoint);

                        // The tolerance is added to the squared distance: for radius 1 it admits
                        // points up to about 1.00005 away.
                        if (math.lengthsq(closestHitPoint - oldPos) <= radiusSq + 0.0001f)
                        {//0.0001  is the error when casting against triangles which already failed the ray tests
                            DRCHitInfoJob h = new DRCHitInfoJob();
                            h.hitPoint = closestHitPoint;
                            h.hitNormal = n;
                            // Measured from oldPos here but from the interpolated centre hp in the
                            // second case. hitDistance values from the two cases are not taken
                            // from the same point.
                            h.hitDistance = math.distance(closestHitPoint, oldPos);
                            h.triangleIndex = j;
                            float3 Bar = new float3(0, 0, 0);
                            Barycentric(p0, p1, p2, closestHitPoint, out Bar);

                            h.barycentricCoordinate = Bar;
                            // Hits are appended in triangle order and not sorted; the caller must
                            // pick the nearest itself.
                            drcHitInfos.Add(h);
                        }
                    }

                    // Second case: during the move the sphere's near surface goes from at or above
                    // the plane to at or below it. Only approach from the side the normal faces is
                    // caught. When distO equals the radius exactly, both cases run and one
                    // triangle can be added twice.
                    if ((distO >= radius && distC <= radius))//below
                    {
                        //calc t at these crossings
                        //linear interpolation
                        float t = (distO - radius) / (distO - distC);
                        // t is the fraction of the move at which the sphere first touches the
                        // plane. Example: distO = 3, distC = -1, radius = 1 gives t = (3 - 1) / (3
                        // + 1) = 0.5, so hp is the midpoint of oldPos and curPos.
                        float3 hp = (1f - t) * oldPos + t * curPos;
                        ClosestPointToTriangle(hp, p0, p1, p2, out closestHitPoint);
                        if (math.lengthsq(closestHitPoint - hp) <= radiusSq + 0.0001f)
                        {//0.0001 is the error when casting against triangles which already failed the ray tests
                            DRCHitInfoJob h = new DRCHitInfoJob();
                            h.hitPoint = closestHitPoint;
                            h.hitNormal = n;
                            h.hitDistance = math.distance(closestHitPoint, hp);
                            h.triangleIndex = j;
                            float3 Bar = new float3(0, 0, 0);
                            Barycentric(p0, p1, p2, closestHitPoint, out Bar);

                            h.barycentricCoordinate = Bar;
                            drcHitInfos.Add(h);
                        }
                    }
                }
            }
        }

        [BurstCompile]
        public struct TransformVerticesByMatrixJob : IJobParallelFor
        {
            public NativeArray<float3> vertices;
            public float4x4 matrix;

            public void Execute(int index)
            {
                // Overwrites vertices in place, so running it twice on one array applies the
                // matrix twice.
                vertices[index] = DRCM.MultiplyPoint3x4(matrix, vertices[index]);
            }
        }


        [BurstCompile]
        public struct TransformVerticesByMatrixWithSourceJob : IJobParallelFor
        {
            public NativeArray<float3> verticesSource;
            public NativeArray<float3> verticesDestination;
            public float4x4 matrix;

            public void Execute(int index)
            {
                // verticesSource is left untouched and can be transformed again later; both arrays
                // need the same length.
                verticesDestination[index] = DRCM.MultiplyPoint3x4(matrix, verticesSource[index]);
            }
        }

        [BurstCompile]
        public struct OverlapSphereJob : IJob
        {
            [ReadOnly]
            public float3 sphereCenter;
            [ReadOnly]
            public float sphereRadius;
            [ReadOnly]
            public NativeArray<int> tris;
            [ReadOnly]
            public NativeArray<float3> verts;

            [WriteOnly]
            public NativeArray<int> result;

            public void Execute()
            {
                result[0] = 0;

                float sphereRadius2 = sphereRadius * sphereRadius;
                float3 p0, p1, p2;
                float3 closestPointToTriangle = new float3();
                for (int j = 0; j < tris.Length; j += 3)
                {
                    p0 = verts[tris[j]];
                    p1 = verts[tris[j + 1]];
                    p2 = verts[tris[j + 2]];

                    closestPointToTriangle = float.MaxValue;

                    DRCM.ClosestPointToTriangle(sphereCenter, p0, p1, p2, out closestPointToTriangle);

                    // Touching counts as overlap. The job stops at the first triangle within the
                    // radius; result stays 0 on a miss or an empty tris.
                    if (math.lengthsq(closestPointToTriangle - sphereCenter) <= sphereRadius2)
                    {
                        result[0] = 1;
                        return;
                    }
                }

            }
        }

        /// <summary>
        /// A Burtst Compiled version of Physics.OverlapBox, but performed against triangle meshes instead of aabbs.
        /// </summary>
        [BurstCompile]
        public struct OverlapBoxJob : IJob
        {
            [ReadOnly]
            public NativeArray<float3> verts;
            [ReadOnly]
            public NativeArray<int> tris;

            [WriteOnly]
            public NativeArray<int> res;
            /// <summary>
            /// The job system frees these scratch arrays when the job completes, so the caller must
            /// not read or dispose them afterwards. Project walks each array's full length, so
            /// boxVerts must hold exactly 8 entries and triangleVerts exactly 3; boxNormals and
            /// triangleEdges need at least 3.
            /// </summary>
            [DeallocateOnJobCompletion]
            public NativeArray<float3> boxNormals;
            [DeallocateOnJobCompletion]
            public NativeArray<float3> boxVerts;
            [DeallocateOnJobCompletion]
            public NativeArray<float3> triangleEdges;
            [DeallocateOnJobCompletion]
            public NativeArray<float3> triangleVerts;

            private void Project(ref NativeArray<float3> points, float3 axis, out float min, out float max)
            {
                min = float.MaxValue;
                max = float.MinValue;

                for (int i = 0; i < points.Length; ++i)
                {
                    float val = math.dot(axis, points[i]);
                    if (val < min)
                    {
                        min = val;
                    }
                    if (val > max)
                    {
                        max = val;
                    }
                }
            }

            /// <summary>
            /// The box is fixed as the cube centred on the origin with half-size 0.5 on each axis,
            /// so verts must already be in that box's local, unit-scaled space. This is a
            /// separating-axis test over 13 candidates: 3 box axes, the triangle normal, and 9
            /// crosses of triangle edges with box axes. A triangle overlaps only if no axis
            /// separates it. The job writes 1 and stops at the first such triangle.
            /// </summary>
            public void Execute()
            {
                res[0] = 0;
                float3 min = new float3(-0.5f, -0.5f, -0.5f);
                float3 max = new float3(0.5f, 0.5f, 0.5f);
                boxVerts[0] = new float3(-0.5f, -0.5f, -0.5f);//This could've been done with a for loop and an offset  and multiplication.
                boxVerts[1] = new float3(-0.5f, -0.5f, 0.5f);
                boxVerts[2] = new float3(0.5f, -0.5f, 0.5f);
                boxVerts[3] = new float3(0.5f, -0.5f, -0.5f);
                boxVerts[4] = new float3(-0.5f, 0.5f, -0.5f);
                boxVerts[5] = new float3(-0.5f, 0.5f, 0.5f);
                boxVerts[6] = new float3(0.5f, 0.5f, 0.5f);
                boxVerts[7] = new float3(0.5f, 0.5f, -0.5f);

                boxNormals[0] = new float3(1, 0, 0);
                boxNormals[1] = new float3(0, 1, 0);
                boxNormals[2] = new float3(0, 0, 1);

                float minB, maxB, minT, maxT;
                for (int j = 0; j < tris.Length; j += 3)
                {
                    bool foundSeparatingAxis = false;

                    triangleVerts[0] = verts[tris[j]];
                    triangleVerts[1] = verts[tris[j + 1]];
                    triangleVerts[2] = verts[tris[j + 2]];

                    float3 v0 = triangleVerts[0];
                    float3 v1 = triangleVerts[1];
                    float3 v2 = triangleVerts[2];
                    #region AABB-AABB overlap test
                    for (int i = 0; i < 3; ++i)
                    {

                        Project(ref triangleVerts, boxNormals[i], out minB, out maxB);

                        // min and max are the cube's bounds. This test needs only the three
                        // vertices, so it runs before the costlier ones.
                        if (maxB < min[i] || minB > max[i])
                        {
                            foundSeparatingAxis = true;
                            break;
                        }
                    }
                    #endregion AABB-AABB overlap test

                    if (foundSeparatingAxis == true)
                        continue;

                    #region Triangle Normal
                    // cross(v0 - v1, v0 - v2) equals cross(v1 - v0, v2 - v0), since negating both
                    // operands leaves a cross product unchanged.
                    float3 triangleNormal = math.normalize(math.cross(v0 - v1, v0 - v2));

                    float triangleOffset = math.dot(triangleNormal, v0);
                    #endregion Triangle Normal
                    #region TRIANGLE-AABB OVERLAP TEST

                    Project(ref boxVerts, triangleNormal, out minB, out maxB);

                    // All eight corners strictly on one side of the triangle's plane means the
                    // plane separates them; a corner exactly on the plane does not.
                    if (maxB < triangleOffset || minB > triangleOffset)
                        continue;
                    #endregion TRIANGLE-AABB OVERLAP TEST

                    #region EDGE-NORMAL OVERLAP TEST
                    float3 tA = v1 - v0;
                    float3 tB = v2 - v1;
                    float3 tC = v0 - v2;

                    triangleEdges[0] = tA;
                    triangleEdges[1] = tB;
                    triangleEdges[2] = tC;

                    for (int a = 0; a < 3; ++a)
                    {
                        // Loop through cross products of triangle edges and box normals
                        for (int b = 0; b < 3; ++b)
                        {

                            // An edge parallel to a box axis gives a zero cross product. Every
                            // point then projects to 0 and that axis can never separate, so the
                            // pair is in effect skipped.
                            float3 axis = math.cross(triangleEdges[a], boxNormals[b]);

                            Project(ref boxVerts, axis, out minB, out maxB);
                            Project(ref triangleVerts, axis, out minT, out maxT);

                            if (maxT < minB || minT > maxB)
                            {
                                foundSeparatingAxis = true;
                                break;
                            }
                        }

                        if (foundSeparatingAxis == true)
                            break;
                    }

                    if (foundSeparatingAxis == true)
                        continue;

                    #endregion EDGE-NORMAL OVERLAP TEST
                    res[0] = 1;
                    return;

                }
            }
        }
        #endregion
    }
}
