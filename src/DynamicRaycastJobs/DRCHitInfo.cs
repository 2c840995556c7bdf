/*
 * Holds the data types passed around a raycast: DRCRay carries an origin and direction, built from
 * explicit vectors, a Unity Ray, a Transform, or a screen position through a camera, and converts
 * back to a Unity Ray. Hit results come in two forms: DRCHitInfoJob holds only value fields, while
 * DRCHitInfo also references the hit GameObject, Renderer and DRCM object. ObjectMemory bundles a
 * hit record, rays, a matrix and scratch numbers per object, and DRCFace and OBB are plain
 * geometry holders. Each Clear resets distances to float.MaxValue so any real hit distance
 * compares smaller.
 */
using System;
using Unity.Mathematics;
using UnityEngine;
namespace DynamicRaycastJobs
{
    /// <summary>Cached data for each object for increased performance.</summary>
    public class ObjectMemory
    {
        /// <summary>
        /// hitInfo, unityRay and ray are created in the constructor, so they are never null on a
        /// new instance.
        /// </summary>
        public DRCHitInfo hitInfo;
        public Ray unityRay;
        public DRCRay ray;
        public float3 pt0;
        public float3 pt1;
        public float3 pt2;
        public float3 n;
        public float3 w0;
        public float3 I;
        public float a;
        public float b;
        public float r;
        
        public Matrix4x4 objectMatrix;
        public int nextTrIndex;
        /// <summary>
        /// Both distances start at float.MaxValue, so any finite distance found later compares
        /// smaller.
        /// </summary>
        public float hitDistance;
        public float aabbDist;

        public double rOx, rOy, rOz, rDx, rDy, rDz;
        public double edge0x, edge0y, edge0z, edge1x, edge1y, edge1z, edge2x, edge2y, edge2z;
        public double cross11, cross12, cross13, cross21, cross22, cross23, cross31, cross32, cross33;
        public double rayOx, rayOy, rayOz, rayDx, rayDy, rayDz;
        public double angle1, angle2, angle3;

        public ObjectMemory()
        {
            hitInfo = new DRCHitInfo();
            // new Matrix4x4() is all zeros, not identity, so objectMatrix must be assigned before
            // it is used to transform points.
            objectMatrix = new Matrix4x4();
            unityRay = new Ray();
            ray = new DRCRay();
            hitDistance = float.MaxValue;
            aabbDist = float.MaxValue;
        }

        /// <summary>
        /// Clear resets only the two distances; hitInfo, the rays and the scratch values keep
        /// whatever they last held.
        /// </summary>
        public void Clear()
        {
            aabbDist = float.MaxValue;
            hitDistance = float.MaxValue;
        }
    }
    /// <summary>
    /// Origin and direction are float3 values; Vector3 arguments convert implicitly, and
    /// constructors store the direction as given without normalizing it.
    /// </summary>
    public struct DRCRay
    {
        public float3 origin;
        public float3 direction;

        public DRCRay(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }

        public DRCRay(Ray unityRay)
        {
            this.origin = unityRay.origin;
            this.direction = unityRay.direction;
        }

        public DRCRay(Transform t)
        {
            this.origin = t.position;
            // Transform.forward is already unit length, so this ray's direction needs no
            // normalizing.
            this.direction = t.forward;
        }
        /// <summary>
        /// Creates a ray from the mouse position on the main camera
        /// </summary>
        /// <returns></returns>
        public static DRCRay RayCastMouseClick()
        {
            // Unprojecting the cursor at the near clip plane puts the origin on that plane under
            // the cursor; the direction runs from the camera position through that point and is
            // normalized. Camera.main returns null when no camera is tagged MainCamera, which
            // makes this throw.
            Vector3 origin = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.nearClipPlane));
            Vector3 direction = (origin - Camera.main.transform.position).normalized;
            return new DRCRay(origin, direction);
        }

        /// <summary>
        /// Creates a ray from the mouse position on the main camera
        /// </summary>
        /// <returns></returns>
        public void RayFromMouseClick()
        {
            // Writes into this instance; because DRCRay is a struct, calling it on a copy, such as
            // a value returned from a property, changes only that copy.
            Vector3 orix = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, Camera.main.nearClipPlane));
            Vector3 dirx = (orix - Camera.main.transform.position).normalized;
            this.origin = orix;
            this.direction = dirx;
        }

        /// <summary>
        /// Creates a ray from the mouse position on the main camera
        /// </summary>
        /// <returns></returns>
        public static DRCRay RayCastMouseClick(Vector2 mousePos)
        {
            // Same as the parameterless form but takes the screen position from the caller instead
            // of reading Input.mousePosition.
            Vector3 origin = Camera.main.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, Camera.main.nearClipPlane));
            Vector3 direction = (origin - Camera.main.transform.position).normalized;
            return new DRCRay(origin, direction);
        }

        /// <summary>
        /// Creates a ray from the mouse position on the given camera
        /// </summary>
        /// <returns></returns>
        public static DRCRay RayCastMouseClick(Camera cam, Vector2 mousePos)
        {
            Vector3 origin = cam.ScreenToWorldPoint(new Vector3(mousePos.x, mousePos.y, cam.nearClipPlane));
            Vector3 direction = (origin - cam.transform.position).normalized;
            return new DRCRay(origin, direction);
        }
    
        /// <summary>
        /// Creates a ray from the position and direction of the transform of the main camera
        /// </summary>
        /// <returns></returns>
        public static DRCRay RayCastMainCam()
        {
            Transform t = Camera.main.transform;
            return new DRCRay(t.position,t.forward);
        }
        
        /// <summary>
        /// The distance is measured in multiples of direction's length: origin (0,0,0), direction
        /// (0,0,2) and distance 3 give (0,0,6).
        /// </summary>
        public Vector3 GetPoint(float distance)
        {
            return origin + direction * distance;
        }

        public Ray ToUnityRay()
        {
            return new Ray(origin, direction);
        }

        /// <summary>
        /// Since DRCRay is a struct, plain assignment already copies it; this returns an equal new
        /// value.
        /// </summary>
        public DRCRay CopyTo()
        {
            return new DRCRay(origin, direction);
        }
        public void CopyTo(ref DRCRay r)
        {
            r.origin = origin;
            r.direction = direction;
        }
        /// <summary>
        /// Compares every component exactly, with no tolerance, so rays differing by rounding are
        /// not equal.
        /// </summary>
        public bool Equals(DRCRay r)
        {
            return origin.Equals(r.origin) && direction.Equals(r.direction);
        }
    }
    /// <summary>
    /// Holds only value-type fields, unlike DRCHitInfo, which holds GameObject, Renderer and DRCM
    /// references; that lets it be stored in native containers used by jobs.
    /// </summary>
    public struct DRCHitInfoJob
    {
        public float3 hitPoint;
        public float3 hitNormal;
        public float hitDistance;
        public int triangleIndex;
        public float3 barycentricCoordinate;

        public DRCHitInfoJob(DRCHitInfoJob hitInfo)
        {
            hitPoint = hitInfo.hitPoint;
            hitNormal = hitInfo.hitNormal;
            hitDistance = hitInfo.hitDistance;
            triangleIndex = hitInfo.triangleIndex;
            barycentricCoordinate = hitInfo.barycentricCoordinate;
        }
        public DRCHitInfoJob(float3 hitPoint,
            float3 hitNormal,
            float hitDistance,
            int triangleIndex,
            float3 barycentricCoordinate)
        {
            this.hitPoint = hitPoint;
            this.hitNormal = hitNormal;
            this.hitDistance = hitDistance;
            this.triangleIndex = triangleIndex;
            this.barycentricCoordinate = barycentricCoordinate;
        }
        /// <summary>
        /// A default DRCHitInfoJob has hitDistance 0, so call Clear before comparing distances; the
        /// other fields keep the previous hit's values.
        /// </summary>
        public void Clear()
        {
            hitDistance = float.MaxValue;
        }

    }
    public class DRCHitInfo
    {
        public GameObject hitObject;
        public Renderer hitObjectRenderer;
        public Vector3 hitPoint;
        public Vector3 hitNormal;
        public float hitDistance;
        public Vector3 barycentricCoordinate;
        public Vector2 textureCoordinates;
        public int triangleIndex;
        public int lodHit;

        public string drcTag = "";

        public ObjectType hitObjectType;
        public DRCM drcmObject;

        /// <summary>
        /// hitDistance starts at float.MaxValue, meaning no hit yet; the other fields take their
        /// defaults.
        /// </summary>
        public DRCHitInfo() 
        {
            hitDistance = float.MaxValue;
        }
        /// <summary>
        /// Copies field by field; hitObject, hitObjectRenderer and drcmObject stay references to
        /// the same objects as the source.
        /// </summary>
        public DRCHitInfo(DRCHitInfo _hitInfo)
        {
        
            hitObject = _hitInfo.hitObject;
            hitObjectRenderer = _hitInfo.hitObjectRenderer;
            hitPoint = _hitInfo.hitPoint;
            hitNormal = _hitInfo.hitNormal;
            hitDistance = _hitInfo.hitDistance;
            barycentricCoordinate = _hitInfo.barycentricCoordinate;
            textureCoordinates = _hitInfo.textureCoordinates;
            triangleIndex = _hitInfo.triangleIndex;
            drcTag = _hitInfo.drcTag;
            lodHit = _hitInfo.lodHit;
            hitObjectType = _hitInfo.hitObjectType;
            drcmObject = _hitInfo.drcmObject;
        }

        public DRCHitInfo(GameObject hitObject,
        Renderer hitObjectRenderer,
        Vector3 hitPoint,
        Vector3 hitNormal,
        float hitDistance,
        Vector3 barycentricCoordinate,
        Vector2 textureCoordinates,
        int triangleIndex,
        string drcTag,
        int lodHit,
        ObjectType hitObjectType,
        DRCM drcmObject)
        {
            this.hitObject = hitObject;
            this.hitObjectRenderer = hitObjectRenderer;
            this.hitPoint = hitPoint;
            this.hitNormal = hitNormal;
            this.hitDistance = hitDistance;
            this.textureCoordinates = textureCoordinates;
            this.barycentricCoordinate = barycentricCoordinate;
            this.triangleIndex = triangleIndex;
            this.drcTag = drcTag;
            this.lodHit = lodHit;
            this.hitObjectType = hitObjectType;
            this.drcmObject = drcmObject;
        }

        /// <summary>
        /// Returns a new instance with the same values, so reusing an existing record through
        /// CopyTo(DRCHitInfo) avoids that allocation.
        /// </summary>
        public DRCHitInfo CopyTo()
        {
           
            DRCHitInfo info = new DRCHitInfo()
            {
                hitObject = this.hitObject,
                hitObjectRenderer = this.hitObjectRenderer,
                hitPoint = this.hitPoint,
                hitNormal = this.hitNormal,
                hitDistance = this.hitDistance,
                barycentricCoordinate = this.barycentricCoordinate,
                textureCoordinates = this.textureCoordinates,
                triangleIndex = this.triangleIndex,
                drcTag = this.drcTag,
                lodHit = this.lodHit,
                hitObjectType = this.hitObjectType,
                drcmObject = this.drcmObject
            };

            return info;
        }
        public void CopyTo(DRCHitInfo _info)
        {
           
            _info.hitObject = this.hitObject;
            _info.hitObjectRenderer = this.hitObjectRenderer;
            _info.hitPoint = this.hitPoint;
            _info.hitNormal = this.hitNormal;
            _info.hitDistance = this.hitDistance;
            _info.barycentricCoordinate = this.barycentricCoordinate;
            _info.textureCoordinates = this.textureCoordinates;
            _info.triangleIndex = this.triangleIndex;
            _info.drcTag = this.drcTag;
            _info.lodHit = this.lodHit;
            _info.hitObjectType = this.hitObjectType;
            _info.drcmObject = this.drcmObject;
        }
        public void Clear()
        {
            hitObject = null;
            hitObjectRenderer = null;
            hitPoint = Vector3.zero;
            hitNormal = Vector3.zero;
            hitDistance = float.MaxValue;
            textureCoordinates = Vector2.zero;
            barycentricCoordinate = Vector3.zero;
            triangleIndex = 0;
            drcTag = "";
            // The cleared type is SkinnedMesh, so a cleared record is told apart by hitObject
            // being null or hitDistance being float.MaxValue, not by its type.
            hitObjectType = ObjectType.SkinnedMesh;
            drcmObject = null;
        }
    }
    /// <summary>
    /// The two-argument constructor leaves p0, p1 and p2 at Vector3.zero.
    /// </summary>
    public class DRCFace
    {
        public Vector3 point;
        public Vector3 normal;
        
        public Vector3 p0;
        public Vector3 p1;
        public Vector3 p2;

        public DRCFace() { }
        public DRCFace(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }
        public DRCFace(Vector3 point, Vector3 normal, Vector3 p0, Vector3 p1, Vector3 p2)
        {
            this.point = point;
            this.normal = normal;

            this.p0 = p0;
            this.p1 = p1;
            this.p2 = p2;
    }
    }

    /// <summary>
    /// c takes the center, d holds the dX, dY, dZ vectors in that order and e the extents. d is
    /// allocated at field initialization, so the parameterless constructor leaves three zero
    /// vectors.
    /// </summary>
    public class OBB
    {
        public Vector3 c;
        public Vector3[] d = new Vector3[3];
        public Vector3 e;
        public OBB() { }
        public OBB(Vector3 center, Vector3 dX, Vector3 dY, Vector3 dZ, Vector3 extents)
        {
            c = center;
            d[0] = dX;
            d[1] = dY;
            d[2] = dZ;
            e = extents;
        }
    }
}
