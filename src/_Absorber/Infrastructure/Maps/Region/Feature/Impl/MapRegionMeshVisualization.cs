/*
 * Turns a feature's outline into an extruded prism mesh and colours it from the feature's fill
 * properties. BuildVisualization converts the locations into local points around the feature's
 * center, drops duplicate points and densifies the outline. It then passes the outline to
 * CreateMesh with a randomly varied height. CreateMesh triangulates the outline in the XZ plane
 * and builds a bottom ring, a top ring, a top cap and the side walls.
 */
using System.Linq;
using _Absorber.Core.Utility.MathUtils;
using _Absorber.Infrastructure.Maps.ActiveMap;
using _Absorber.Infrastructure.Maps.Region.Feature.Abstract;
using _Absorber.Infrastructure.Managers.MapLocatables.Locatable;
using _Absorber.Infrastructure.Managers.Network.Render;
using AmplifyImpostors;
using UnityEngine;

namespace _Absorber.Infrastructure.Maps.Region.Feature.Impl
{
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class MapRegionMeshVisualization : MapFeatureVisualization
    {
        public float extrudeFactor = 50;
        public bool reverse;

        private MeshFilter _filter;
        private MeshRenderer _renderer;

        [ExecuteAlways]
        private void Awake()
        {
            _filter = GetComponent<MeshFilter>();
            _renderer = GetComponent<MeshRenderer>();
        }

        public override void Init(MapFeature ownerRegion, UniversalMapLocatable ownerLocatable)
        {
            
            base.Init(ownerRegion, ownerLocatable);
        }

        /// <summary>
        /// Converts the feature into a mesh with a given height and style on an external mesh asset.
        /// </summary>
        public override void BuildVisualization()
        {
            // Distinct removes exactly repeated positions before subdivision and triangulation,
            // for example a closing point identical to the first.
            var points = SubdividePoints(feature.featurePoints.Select(x => GetLocalPoint(x)).Distinct().ToArray(), true);

            // The height varies by ±10% per region; with the default of 50, it lands between 45
            // and 55.
            var irf = extrudeFactor * Random.Range(.9f, 1.1f);
            
            var mesh = CreateMesh(points, irf, reverse);

            _filter.sharedMesh = mesh;
            
            Color color = GetColorFromProperties("fill", "fill-opacity", .5f);
            
            // Reading material gives this renderer its own copy of the material, so the colour
            // affects only this region.
            _renderer.material.color = color;
            
            owner.RenderContainer.GetComponent<RenderLayerElement>().AutoPopulateChildRenderers();
        }

        private Vector3 GetLocalPoint(Core.Maps.Locations.Location location)
        {
            var dist = ConversionHelper.GetDistanceBetweenLocationsAsVector(feature.Center, location);
            // East and north offsets go to X and Z, and Y is the altitude difference from the
            // center.
            return new Vector3((float)dist[0], (float)(location.Altitude - feature.Center.Altitude), (float)dist[1]);
        }
        
        private static Mesh CreateMesh(Vector3[] poly, float extrudeDist, bool reverse)
        {
            int[] ab = new Triangulator(poly.Select(x =>
            {
                return new Vector2 {x = x.x, y = x.z};
            }).ToArray()).Triangulate();

            if (reverse)
            {
                // Reversing the whole index list also reverses each triangle's winding, which
                // flips the side the cap faces.
                ab = ab.Reverse().ToArray();
            }

            int[] ba = ab;
            Mesh mesh = new Mesh();
            // Indices 0..n-1 form the bottom ring at y - extrudeDist and indices n..2n-1 form the
            // top ring at y + extrudeDist. The vertex colour is white below and black above.
            Vector3[] verts = new Vector3[(poly.Length * 2)];
            Color32[] colors = new Color32[(poly.Length * 2)];
            
            for (int i = 0; i < poly.Length; i++)
            {
                verts[i].x = poly[i].x; //south face
                verts[i].z = poly[i].z; //south face
                
                verts[i].y = poly[i].y - extrudeDist;
                colors[i] = Color.white;
                verts[i + poly.Length].x = poly[i].x; //north face
                verts[i + poly.Length].z = poly[i].z; //north face
                
                verts[i + poly.Length].y = poly[i].y + extrudeDist;
                colors[i + poly.Length] = Color.black;
            }
            int[] tris = new int[ba.Length * 2 + (poly.Length * 6)];
            int k = 0;
            for (int i = 0; i < ba.Length; i += 3)
            {
                // Each cap triangle is shifted onto the top ring; its indices are only rotated, so
                // the winding is kept.
                tris[k + i] = ba[i + 2] + poly.Length;
                tris[k + i + 1] = ba[i] + poly.Length;
                tris[k + i + 2] = ba[i + 1] + poly.Length;
            }
            k += ba.Length;
            for (int i = 0; i < poly.Length; i++)
            {
                // The modulo wraps the last vertex back to the first, so the wall closes. Example
                // with n = 4 and i = 3: index is 0, which gives triangles (3, 7, 0) and (7, 4, 0).
                int index = (i + 1) % poly.Length;
                tris[k] = (i);
                tris[k + 1] = (i + poly.Length);
                tris[k + 2] = (index);
                tris[k + 5] = (index);
                tris[k + 4] = (index + poly.Length);
                tris[k + 3] = (i + poly.Length);
        
                k += 6;
            }
            mesh.vertices = verts;
            mesh.triangles = tris;
            mesh.colors32 = colors;
            
            mesh.RecalculateNormals();
            mesh.RecalculateTangents();
            mesh.RecalculateBounds();
            
            mesh.Optimize();
            return mesh;
        }
    }
}
