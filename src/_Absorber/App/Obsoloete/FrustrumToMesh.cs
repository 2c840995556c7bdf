/*
 * Builds a pyramid-like mesh along a camera's frustum corner rays and feeds its shader a near and
 * a far point every frame. OnEnable gives the renderer its own material outside the editor,
 * registers it with the ClippingBoundsSetup singleton, builds the mesh once, and then finds the
 * owning IMapLocatable. Update reads that owner's relative altitude and the camera's pitch to
 * place _FarPos along the camera's forward ray. The mesh is built only in OnEnable, so it reflects
 * the camera state at that moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using _Absorber.Core.Maps.Locatable;
using _Absorber.Core.Singleton;
using _Absorber.Infrastructure.Managers.MapLocatables.Service;
using UnityEngine;

namespace _Absorber.App.Obsoloete
{
    [Obsolete]
    [RequireComponent(typeof(MeshFilter))]
    public class FrustrumToMesh : MonoBehaviour
    {
        [SerializeField]
        private Camera targetCam;

        [SerializeField]
        private float frustMult = 0.75f;

        private MeshFilter _filter;
        private Mesh _mesh;
        private MeshRenderer _rend;

        /// <summary>
        /// Reusable buffers for BuildMesh; it clears them before each build.
        /// </summary>
        private List<Vector3> _meshVerts = new List<Vector3>();
        private List<int> _meshTri = new List<int>();
        private List<Vector2> _meshUV = new List<Vector2>();

        private int _mask;
        private IMapLocatable _owner;

        private void OnEnable()
        {
            _filter = GetComponent<MeshFilter>();
            _rend = GetComponent<MeshRenderer>();

            // Outside the editor the renderer gets its own material copy, so the per-frame
            // sharedMaterial writes in Update apply to this renderer.
            if (!Application.isEditor)
            {
                _rend.material = new Material(_rend.material);
            }

            _mask = LayerMask.GetMask("FrustrumProjection");
            // The renderer is handed to the clipping box before the mesh exists; the box keeps the
            // renderer, not the mesh.
            MonoBehaviourSingleton<ClippingBoundsSetup>.Instance.RegisterFrustrum(_rend);
            BuildMesh();

            // Update reads _owner every frame, so this component must sit under a parent with an
            // IMapLocatable.
            _owner = GetComponentInParent<IMapLocatable>();
        }

        private void Update()
        {
            _rend.sharedMaterial.SetVector("_ClosePos", transform.position);
            // Converts the camera's pitch from degrees to radians (pi/180 per degree).
            float angle = 0.017453292f * targetCam.transform.rotation.eulerAngles.x;
            // Altitude in real meters, converted to scene units and scaled by frustMult (0.75 by
            // default).
            float distance = LocationMapService.Instance.RealWorldMetersToUnityMeters(_owner.MapCoords.RelativeAltitude) * frustMult;
            // Dividing by the sine of the pitch turns a vertical drop into a distance along the
            // view ray: at 30 degrees pitch and distance 10, the far point is 20 units along
            // forward.
            Vector3 farPoint = targetCam.transform.position + targetCam.transform.forward * distance / Mathf.Sin(angle);

            _rend.sharedMaterial.SetVector("_FarPos", farPoint);
            Debug.DrawLine(transform.position, farPoint, Color.cyan);
        }

        private void BuildMesh()
        {
            _meshVerts.Clear();
            _meshTri.Clear();
            _meshUV.Clear();

            //use corners to get rays for orientation
            Vector3[] farCorners = new Vector3[4];
            // CalculateFrustumCorners returns corners in the camera's local space, in order around
            // the view rectangle.
            targetCam.CalculateFrustumCorners(new Rect(0f, 0f, 1f, 1f), targetCam.farClipPlane, Camera.MonoOrStereoscopicEye.Mono, farCorners);
            Vector3[] nearCorners = new Vector3[4];
            targetCam.CalculateFrustumCorners(new Rect(0f, 0f, 1f, 1f), targetCam.nearClipPlane, Camera.MonoOrStereoscopicEye.Mono, nearCorners);

            //calculate rays for orientation
            Vector3[] vectorsFromCam = new Vector3[4];
            Vector3 camPos = targetCam.transform.position;
            for (int i = 0; i < 4; i++)
            {
                // Transforming each far corner into world space and normalizing it gives the world
                // direction of that corner's ray from the camera.
                Vector3 v = targetCam.transform.TransformVector(farCorners[i]);
                v.Normalize();
                Gizmos.color = Color.red;
                Gizmos.DrawRay(camPos, v);
                vectorsFromCam[i] = v;
            }

            Vector3[] closePoints = new Vector3[4];
            //create mesh points
            for (int i = 0; i < 4; i++)
            {
                // Each side of the pyramid uses five points, converted into this object's local
                // space because mesh vertices are local: the outer corner at 5 units, the inner
                // corner at 0.05 units, a midpoint 3 units along the averaged direction of this
                // corner and the next, and the same inner and outer points for the next corner
                // (index wraps with % 4).
                Vector3 vert = transform.InverseTransformPoint(camPos + vectorsFromCam[i] * 5f);
                Vector3 med = transform.InverseTransformPoint(camPos + vectorsFromCam[i] * 0.05f);

                Vector3 betweenVec = (vectorsFromCam[i] + vectorsFromCam[(i + 1) % 4]) / 2f;
                Vector3 between = transform.InverseTransformPoint(camPos + betweenVec * 3f);

                Vector3 med2 = transform.InverseTransformPoint(camPos + vectorsFromCam[(i + 1) % 4] * 0.05f);
                Vector3 vert2 = transform.InverseTransformPoint(camPos + vectorsFromCam[(i + 1) % 4] * 5f);

                _meshVerts.AddRange(new[] { vert, med, between, med2, vert2 });

                // Four sides times five vertices give indices 0 to 19; each side fans four
                // triangles around its midpoint (offset + 2).
                int offset = i * 5;
                _meshTri.AddRange(new[]
                {
                    offset, offset + 1, offset + 2, //up tri
                    offset + 1, offset + 3, offset + 2, //right inny tri| 
                    offset + 3, offset + 4, offset + 2, //left inny tri| 
                    offset + 4, offset, offset + 2, // other inny tri| 
                });

                // uv to match tri orientation
                Vector2 uvMed = (new Vector2(0.5f, 1) + Vector2.zero + Vector2.right) / 3f;
                // The midpoint's UV (0.5, 1/3) is the centroid of the other UVs (0,0), (0.5,1) and
                // (1,0).
                _meshUV.AddRange(new[] { Vector2.zero, new Vector2(0.5f, 1.0f), uvMed, new Vector2(0.5f, 1.0f), Vector2.right });
                closePoints[i] = med;
            }

            // The four inner corners become vertices 20 to 23 and close the near end with two
            // triangles, which is why closeOffset is 20.
            _meshVerts.AddRange(closePoints);
            int closeOffset = 20;
            _meshTri.AddRange(new[] { closeOffset + 2, closeOffset + 1, closeOffset, closeOffset, closeOffset + 3, closeOffset + 2 });
            _meshUV.AddRange(new[] { Vector2.one, Vector2.right, Vector2.zero, Vector2.up });
            _mesh = new Mesh();

            // Reversing the whole index list reverses each triangle's winding, e.g. (0,1,2)
            // becomes (2,1,0), so every face flips to the other side.
            _meshTri.Reverse();
            _mesh.SetVertices(_meshVerts);
            _mesh.uv = _meshUV.ToArray();
            _mesh.SetTriangles(_meshTri, 0);

            _mesh.Optimize();
            _mesh.RecalculateNormals();
            _mesh.RecalculateTangents();
            _mesh.RecalculateBounds();
            _mesh.RecalculateUVDistributionMetrics();

            _filter.mesh = _mesh;
        }
    }
}
