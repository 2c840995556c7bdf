/*
 * Renders a polygon feature as an extruded solid mesh. Outline points are converted to positions
 * relative to the feature's center, with altitude as height. The mesh has a top face triangulated
 * from the outline and side walls that run from far below the points to above them. The fill color
 * is set through a material property block, and the mesh built for a visualization is destroyed
 * when that visualization is torn down.
 */
using System.Linq;
using _Absorber.Core.Maps.Locations;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Maps.GeoJson.Abstract;
using AmplifyImpostors;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.GeoJson.Impl
{
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class PolygonFeatureObjectVisualizer : FeatureObjectVisualizer
    {
        /// <summary>
        /// Cached shader property id, so SetColor avoids a string lookup on each call.
        /// </summary>
        private static readonly int ColorId = Shader.PropertyToID("_Color");
        /// <summary>
        /// Height of the top above the points; the bottom sits ten times this far below them.
        /// </summary>
        [SerializeField] private float extrudeFactor = 50f;

        private MeshFilter _filter;
        private MeshRenderer _renderer;

        protected override void Awake()
        {
            base.Awake();

            _filter = GetComponent<MeshFilter>();
            _renderer = GetComponent<MeshRenderer>();
        }

        protected override void CreateVisualization(NetTopologySuite.Features.IFeature feature)
        {
            // Distinct drops repeated points, including the closing point of a GeoJSON ring that
            // repeats the first, so the outline is not doubled at its seam.
            Mesh mesh = CreateMesh(LocationPoints!.Select(GetLocalPoint).Distinct().ToArray(), extrudeFactor);

            _filter.sharedMesh = mesh;
            mesh.name = FeatureName!;

            Color fillColor = VisualizerProperties.FillProperty.Fill;
            MatProperties.SetColor(ColorId, fillColor);
            // A property block sets the color per renderer without creating a material copy.
            _renderer.SetPropertyBlock(MatProperties);
        }

        protected override void KillVisualization()
        {
            _renderer.SetPropertyBlock(null);
            // Each visualization creates its own mesh, so it is destroyed here; otherwise every
            // rebuild would leave one behind.
            Destroy(_filter.sharedMesh);
            _filter.sharedMesh = null;
        }

        private Vector3 GetLocalPoint(Location location)
        {
            // The first two distance components become x and z and the altitude difference becomes
            // y, so the polygon lies in the XZ plane around CenterPoint.
            double[] localSpace = ConversionHelper.GetDistanceBetweenLocationsAsVector(CenterPoint, location);

            return new Vector3((float)localSpace[0], location.Altitude - CenterPoint.Altitude,
                (float)localSpace[1]);
        }

        // Creates a solid mesh polygon that extrudes from the XZ plane
        private static Mesh CreateMesh(Vector3[] poly, float extrudeDist, bool reverse = false)
        {
            // Triangulation uses only x and z; heights play no part in it.
            Vector2[] vec2Points = poly.Select(x => new Vector2(x.x, x.z)).ToArray();
            int[] triangles = new Triangulator(vec2Points).Triangulate();

            if (reverse)
                triangles = triangles.Reverse().ToArray();

            var mesh = new Mesh();
            var verts = new Vector3[poly.Length * 2];
            var colors = new Color32[poly.Length * 2];

            // Vertices 0..n-1 form the bottom ring and n..2n-1 the top ring; with the default
            // factor of 50, a point at height 0 gives a bottom at -500 and a top at 50.
            for (int i = 0; i < poly.Length; i++)
            {
                //Construct the sides of the object
                verts[i].x = poly[i].x;
                verts[i].z = poly[i].z;
                verts[i].y = poly[i].y - extrudeDist * 10f;
                colors[i] = Color.white;

                verts[i + poly.Length].x = poly[i].x;
                verts[i + poly.Length].z = poly[i].z;
                verts[i + poly.Length].y = poly[i].y + extrudeDist;
                colors[i + poly.Length] = Color.black;
            }

            var newTriangles = new int[triangles.Length * 2 + poly.Length * 6];
            int index = 0;

            // Only the top face is written, onto the top ring; (c, a, b) is a rotation of (a, b,
            // c), so the triangulator's winding is kept.
            for (int i = 0; i < triangles.Length; i += 3)
            {
                newTriangles[index + i] = triangles[i + 2] + poly.Length;
                newTriangles[index + i + 1] = triangles[i] + poly.Length;
                newTriangles[index + i + 2] = triangles[i + 1] + poly.Length;
            }

            index += triangles.Length;
            // Each outline edge becomes a quad of two triangles, and the modulo closes the loop;
            // e.g. with n = 4 and i = 3 the triangles are 3, 7, 0 and 7, 4, 0.
            for (int i = 0; i < poly.Length; i++)
            {
                int inextndx = (i + 1) % poly.Length;
                newTriangles[index] = i;
                newTriangles[index + 1] = i + poly.Length;
                newTriangles[index + 2] = inextndx;

                newTriangles[index + 5] = inextndx;
                newTriangles[index + 4] = inextndx + poly.Length;
                newTriangles[index + 3] = i + poly.Length;

                index += 6;
            }

            mesh.vertices = verts;
            mesh.triangles = newTriangles;
            mesh.colors32 = colors;

            // Normals and tangents are computed only after vertices and triangles are set, since
            // both depend on them.
            mesh.RecalculateNormals();
            mesh.RecalculateTangents();
            mesh.RecalculateBounds();
            mesh.Optimize();

            return mesh;
        }
    }
}
