/*
 * Builds a closed straight tube along +Z: a flat start cap at z = 0, CountOfParts rings of
 * WireVerticesPerSegment (N) vertices each, and a flat end cap at the last ring's height.
 * CreateMesh runs the three builders in a fixed order on one Mesh. Each builder reads the mesh's
 * current vertex and triangle arrays, grows copies of them and assigns them back, so later steps
 * rely on the index layout the earlier steps left. Every cap and ring also records its vertices
 * and indices as a VertexGroup in the list that GetVertexGroups returns.
 */
using System;
using System.Linq;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Settings.MeshCreation;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.MeshGeneration
{
    public class PipeMeshCreator : MeshCreatorBase<StraightPipeMeshSettings>
    {
        /// <summary>
        /// Height of the most recently built ring, where GenerateEndCircle puts its centre. Nothing
        /// resets it, so with CountOfParts of 0 on a first call it stays 0 and the end cap lies on
        /// the start cap's plane.
        /// </summary>
        private float lastLengthOffset;

        public PipeMeshCreator(StraightPipeMeshSettings straightPipeMeshSettings) : base(straightPipeMeshSettings)
        {
        }
        
        public override Mesh CreateMesh()
        {
            // Each call makes a fresh Mesh, but VertexGroups is never cleared, so repeated calls
            // append their groups after earlier ones.
            TargetMesh = new Mesh() { name = "PipeMesh" };
            // The start cap replaces the mesh arrays outright, the rings append after it, and the
            // end cap assumes the last ring is the final N vertices, so this order has to stay.
            GenerateFirstCircle(TargetMesh);
            ProceedGeneration(TargetMesh);
            GenerateEndCircle(TargetMesh);

            return TargetMesh;
        }

        public override System.Collections.Generic.IEnumerable<VertexGroup> GetVertexGroups()
        {
            return VertexGroups;
        }

        private void ProceedGeneration(Mesh referenceMesh)
        {
            for (var count = 0; count < Settings.CountOfParts; count++)
            {
                var wGroup = new VertexGroup();
                // New ring vertices go after everything already in the mesh, so ring k takes
                // indices (k+1)N+1 through (k+2)N; with N = 8, ring 0 is 9..16.
                var oldVertices = referenceMesh.vertices;
                var verticesStart = oldVertices.Length;
                var verticesEnd = verticesStart + Settings.WireVerticesPerSegment;
                // Rings are spaced one diameter apart, and count 0 is raised off the start cap's
                // plane. For example, D = 0.2 with count 3 gives z = 0.8.
                lastLengthOffset = Settings.Diameter * (count + 1);

                Array.Resize(ref oldVertices, verticesEnd);

                var angleStepDegrees = 360f / Settings.WireVerticesPerSegment;
                var currentAngleDegrees = 0f;
                for (var i = verticesStart; i < verticesEnd; i++)
                {
                    // The angle uses the absolute index i. Every ring starts at a multiple of N
                    // plus 1, as the start cap's ring does at index 1, so the j-th vertex of every
                    // ring sits at angle 2π(j+1)/N and the rings line up; with N = 8, indices 9
                    // and 1 are both at 45°.
                    var x = (Settings.Diameter / 2f) * Mathf.Sin(2 * Mathf.PI * i / Settings.WireVerticesPerSegment);
                    var y = (Settings.Diameter / 2f) * Mathf.Cos(2 * Mathf.PI * i / Settings.WireVerticesPerSegment);
                    var z = lastLengthOffset;
                    oldVertices[i] = new Vector3(x, y, z);
                    currentAngleDegrees += angleStepDegrees;
                    wGroup.AddVertex(oldVertices[i], i);
                }


                var sidesTriangles = referenceMesh.triangles;
                var sTrStart = sidesTriangles.Length;
                var sTrEnd = sTrStart + Settings.WireVerticesPerSegment * 3 * 2;
                Array.Resize(ref sidesTriangles, sTrEnd);

                var index = sTrStart;
                // indexV is the last index of the previous ring and indexVE lies N below it; for
                // ring 0 with N = 8 these are 8 and 0. Each pass of the loop writes two triangles.
                var indexV = verticesStart - 1;
                var indexVE = indexV - Settings.WireVerticesPerSegment;
                for (var i = 0; i < Settings.WireVerticesPerSegment; i++)
                {
                    sidesTriangles[index] = indexVE + i + 1;
                    sidesTriangles[index + 1] = indexV + i;
                    sidesTriangles[index + 2] = indexV + i + 1;
                    sidesTriangles[index + 3] = indexV + i + 1;
                    sidesTriangles[index + 4] = indexVE + i + 2;
                    sidesTriangles[index + 5] = indexVE + i + 1;
                    index += 6;
                }

                // UVs are recomputed for every vertex on each pass so the array length matches the
                // grown vertex array; only the final pass's values remain.
                var uv = new Vector2[(oldVertices.Length)];
                uv[0] = new Vector2(0.5f, 0.5f);
                for (int i = 1; i < oldVertices.Length; i++)
                {
                    var vec = oldVertices[i];
                    // u is the angle from +Y toward +X as a fraction of a turn, in -0.5..0.5; v is
                    // height over the current ring's height, so the newest ring gets 1 and the
                    // start cap ring gets 0.
                    var u = Mathf.Atan2(vec.x, vec.y) / (2 * Mathf.PI);
                    var v = vec.z / lastLengthOffset;
                    uv[i] = new Vector2(u, v);
                }

                VertexGroups.Add(wGroup);
                // Vertices are assigned before triangles because Unity rejects a triangles array
                // that indexes past the current vertices.
                referenceMesh.vertices = oldVertices;
                referenceMesh.triangles = sidesTriangles;
                referenceMesh.uv = uv;
            }

            referenceMesh.RecalculateBounds();
            referenceMesh.RecalculateNormals();
            referenceMesh.RecalculateTangents();
        }

        private void GenerateEndCircle(Mesh referenceMesh)
        {
            // After GenerateFirstCircle the list holds at least the start cap's group, which
            // receives the end centre when there are no rings.
            var vertexGroup = VertexGroups.Last();
            var lPoint = Vector3.forward * lastLengthOffset;

            var verts = referenceMesh.vertices;
            var lastIndex = verts.Length + 1;
            Array.Resize(ref verts, lastIndex);
            verts[lastIndex - 1] = lPoint;

            vertexGroup.AddVertex(verts[lastIndex - 1], lastIndex - 1);

            var tempTriangles = referenceMesh.triangles;
            var triStart = tempTriangles.Length;
            var triEnd = triStart + (Settings.WireVerticesPerSegment * 3);
            Array.Resize(ref tempTriangles, triEnd);
            var index = triStart;
            var indV = lastIndex - 1;
            var indVE = indV - Settings.WireVerticesPerSegment;
            // The centre goes at the new last index, and the last ring fills the N indices just
            // below it from indVE. Each fan triangle lists the centre, then the next ring vertex,
            // then the current one, the reverse of the start cap's order, so the two caps face
            // opposite ways. The closing triangle joins the ring's first vertex to its last
            // (lastIndex - 2).
            for (var i = 0; i < Settings.WireVerticesPerSegment - 1; i++)
            {
                tempTriangles[index] = indV;
                tempTriangles[index + 1] = indVE + i + 1;
                tempTriangles[index + 2] = indVE + i;
                index += 3;
            }

            tempTriangles[index] = indV;
            tempTriangles[index + 1] = indVE;
            tempTriangles[index + 2] = lastIndex - 2;

            
            referenceMesh.vertices = verts;
            referenceMesh.triangles = tempTriangles;
            referenceMesh.RecalculateBounds();
            referenceMesh.RecalculateNormals();
        }

        private void GenerateFirstCircle(Mesh referenceMesh)
        {
            var vertexGroup = new VertexGroup();

            var fPoint = Vector3.zero;

            var angleStepDegrees = 360f / Settings.WireVerticesPerSegment;
            var currentAngleDegrees = 0f;

            var vertices = new Vector3[Settings.WireVerticesPerSegment + 1];
            vertices[0] = fPoint;
            vertexGroup.AddVertex(vertices[0], 0);
            for (var i = 1; i < Settings.WireVerticesPerSegment + 1; i++)
            {
                var x = (Settings.Diameter / 2f) * Mathf.Sin(2 * Mathf.PI * i / Settings.WireVerticesPerSegment);
                var y = (Settings.Diameter / 2f) * Mathf.Cos(2 * Mathf.PI * i / Settings.WireVerticesPerSegment);
                var z = 0;
                vertices[i] = new Vector3(x, y, z);
                currentAngleDegrees += angleStepDegrees;
                vertexGroup.AddVertex(vertices[i], i);
            }

            var triangles = new int[Settings.WireVerticesPerSegment * 3];

            var index = 0;

            // Fan of N triangles around the centre at index 0, ring at 1..N: with N = 4 this gives
            // (0,1,2), (0,2,3), (0,3,4), then the closing (0,4,1).
            for (var i = 0; i < Settings.WireVerticesPerSegment - 1; i++)
            {
                triangles[index] = 0;
                triangles[index + 1] = i + 1;
                triangles[index + 2] = i + 2;
                index += 3;
            }

            triangles[index] = 0;
            triangles[index + 1] = Settings.WireVerticesPerSegment;
            triangles[index + 2] = 1;


            VertexGroups.Add(vertexGroup);
            referenceMesh.vertices = vertices;
            referenceMesh.triangles = triangles;
            referenceMesh.RecalculateBounds();
            referenceMesh.RecalculateNormals();
        }
    }
}
