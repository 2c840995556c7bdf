/*
 * Builds a tube mesh along a curve path: a capped start ring, one ring per path segment stitched
 * to the ring before it, and an end cap. CreateMesh calls the steps in a fixed order. Each step
 * reads the vertex and triangle arrays the previous one left on the mesh, and all of them use the
 * resolution set by CalculateResolution. Every ring is also recorded as a VertexGroup with its
 * center, and GetVertexGroups exposes these once CreateMesh has run.
 */
using System.Collections.Generic;
using System.Linq;
using CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.Settings.MeshCreation;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.MeshGeneration
{
    public class WireCreatorByCurve : MeshCreatorBase<CurveWireSettings>
    {
        /// <summary>
        /// Curve-parameter step per segment, equal to 1 / segment count. It is set by
        /// CalculateResolution and read by every generation step.
        /// </summary>
        private float resolution;

        public WireCreatorByCurve(CurveWireSettings settings) : base(settings)
        {
        }

        public override IEnumerable<VertexGroup> GetVertexGroups()
        {
            return VertexGroups;
        }

        public override Mesh CreateMesh()
        {
            Mesh mesh = new Mesh()
            {
                name = "PipeMesh"
            };

            CalculateResolution();

            GenerateFirstCircle(mesh);
            ProceedGeneration(mesh);
            GenerateEndCircle(mesh);

            // UVs and normals are produced before RecalculateTangents, which needs both.
            CalculateUV(mesh);

            mesh.RecalculateBounds();
            mesh.RecalculateNormals();
            mesh.RecalculateTangents();

            return mesh;
        }

        private void CalculateResolution()
        {
            // Segments are about one diameter long: a 10-unit path with diameter 0.5 gives 20
            // segments and a resolution of 0.05.
            int pathSegments = Mathf.RoundToInt(Settings.CurvePath.TotalLength / Settings.Diameter);
            resolution = 1.0f / pathSegments;
        }

        private void ProceedGeneration(Mesh referenceMesh)
        {
            // The floor of 1 / resolution gives back the segment count, 20 in the example above.
            // Iteration i places its ring at parameter (i + 1) × resolution, so the last ring lies
            // at 1.
            int amountOfIteration = Mathf.FloorToInt(1.0f / resolution);
            float step = resolution;
            float currentIteration = 0.0f;

            for (int i = 0; i < amountOfIteration; i++)
            {
                currentIteration += step;

                VertexGroup currentVertexGroup = new VertexGroup();

                // The samples one step before and after orient the ring. On the last iteration the
                // next sample is evaluated past parameter 1.
                Vector3 previousPoint = Settings.CurvePath.Evaluate(currentIteration - step);
                Vector3 currentPoint = Settings.CurvePath.Evaluate(currentIteration);
                Vector3 nextPoint = Settings.CurvePath.Evaluate(currentIteration + step);

                // Mesh.vertices returns a copy, so the array is grown locally by one ring of
                // WireVerticesPerSegment (N) vertices and assigned back at the end of the
                // iteration.
                Vector3[] vertices = referenceMesh.vertices;
                int previousLength = vertices.Length;
                int newLength = previousLength + Settings.WireVerticesPerSegment;
                
                System.Array.Resize(ref vertices, newLength);

                for (int j = previousLength; j < newLength; j++)
                {
                    // The angle uses the absolute index j. The first circle has N + 1 vertices and
                    // each ring adds N, so every ring starts one past a multiple of N, and ring
                    // vertex k lands on the same angle as first-circle vertex k + 1. With N = 8, j
                    // = 9 gives 2π·9/8, the same angle as vertex 1.
                    float x = Settings.Diameter / 2.0f * Mathf.Sin(2 * Mathf.PI * j / Settings.WireVerticesPerSegment) +
                              currentPoint.x;
                    float y = Settings.Diameter / 2.0f * Mathf.Cos(2 * Mathf.PI * j / Settings.WireVerticesPerSegment) +
                              currentPoint.y;
                    float z = currentPoint.z;

                    Vector3 directionToPreviousPoint = currentPoint - previousPoint;
                    Vector3 directionToNextPoint = nextPoint - currentPoint;

                    Quaternion rotationPrevious =
                        Quaternion.FromToRotation(Vector3.forward, directionToPreviousPoint.normalized);
                    Quaternion rotationNext =
                        Quaternion.FromToRotation(Vector3.forward, directionToNextPoint.normalized);
                    // The circle is laid out in the XY plane around the current point. It is then
                    // rotated so +Z points halfway between the incoming and outgoing directions,
                    // which tilts the ring with the bend of the curve.
                    Quaternion combinedRotation = Quaternion.Lerp(rotationPrevious, rotationNext, 0.5f);
                    Vector3 pointOnCircle = new Vector3(x, y, z);
                    Vector3 rotatedPoint = combinedRotation * (pointOnCircle - currentPoint) + currentPoint;
                    vertices[j] = rotatedPoint;
                    currentVertexGroup.AddVertex(vertices[j], j);
                }

                int[] triangleIndices = referenceMesh.triangles;
                int previousTriangleArrayLength = triangleIndices.Length;

                int resultTriangleArrayLength =
                    previousTriangleArrayLength + Settings.WireVerticesPerSegment * 3 * 2;
                System.Array.Resize(ref triangleIndices, resultTriangleArrayLength);

                int index = previousTriangleArrayLength;
                // The previous ring always fills the N indices just before previousLength, so
                // these offsets reach it whether it came from the first circle or an earlier
                // iteration. Example with N = 8 on the first iteration: previousLength 9,
                // currentRingOffset 8, previousRingOffset 0, and j = 0 emits triangles (1, 8, 9)
                // and (9, 2, 1).
                int currentRingOffset = previousLength - 1;
                int previousRingOffset = currentRingOffset - Settings.WireVerticesPerSegment;
                for (int j = 0; j < Settings.WireVerticesPerSegment; j++)
                {
                    triangleIndices[index] = previousRingOffset + j + 1;
                    triangleIndices[index + 1] = currentRingOffset + j;
                    triangleIndices[index + 2] = currentRingOffset + j + 1;

                    triangleIndices[index + 3] = currentRingOffset + j + 1;
                    triangleIndices[index + 4] = previousRingOffset + j + 2;
                    triangleIndices[index + 5] = previousRingOffset + j + 1;
                    index += 6;
                }

                currentVertexGroup.CalculateCenter();
                VertexGroups.Add(currentVertexGroup);
                // Vertices are assigned before triangles because Unity checks triangle indices
                // against the current vertex count when triangles are set.
                referenceMesh.vertices = vertices;
                referenceMesh.triangles = triangleIndices;
            }
        }

        private void GenerateEndCircle(Mesh referenceMesh)
        {
            // The end cap's center is the Center of the last group, which is the curve's start
            // point if no ring iterations ran.
            var lastVertexGroup = VertexGroups.Last();
            Vector3 center = lastVertexGroup.Center;

            Vector3[] vertices = referenceMesh.vertices;
            int previousLength = vertices.Length;
            int newLength = previousLength + 1;

            System.Array.Resize(ref vertices, newLength);
            vertices[newLength - 1] = center;

            lastVertexGroup.AddVertex(vertices[newLength - 1], newLength - 1);
            lastVertexGroup.SetCenter(center);

            int[] triangleIndices = referenceMesh.triangles;
            int previousTriangleArrayLength = triangleIndices.Length;
            int resultTriangleArrayLength = previousTriangleArrayLength + Settings.WireVerticesPerSegment * 3 * 1;
            System.Array.Resize(ref triangleIndices, resultTriangleArrayLength);

            int index = previousTriangleArrayLength;
            int lastVertexIndex = newLength - 1;
            int firstVertexIndex = lastVertexIndex - Settings.WireVerticesPerSegment;

            // Fans from the new center vertex over the final ring with winding reversed relative
            // to the start cap. The last triangle closes the fan between the ring's first and last
            // vertex.
            for (int j = 0; j < Settings.WireVerticesPerSegment - 1; j++)
            {
                triangleIndices[index] = lastVertexIndex;
                triangleIndices[index + 1] = firstVertexIndex + j + 1;
                triangleIndices[index + 2] = firstVertexIndex + j;
                index += 3;
            }

            triangleIndices[index] = lastVertexIndex;
            triangleIndices[index + 1] = firstVertexIndex;
            triangleIndices[index + 2] = lastVertexIndex - 1;

            referenceMesh.vertices = vertices;
            referenceMesh.triangles = triangleIndices;
        }

        private void GenerateFirstCircle(Mesh referenceMesh)
        {
            VertexGroup currentVertexGroup = new VertexGroup();

            var firstPoint = Settings.CurvePath.Evaluate(0);
            var secondPoint = Settings.CurvePath.Evaluate(resolution);

            // Index 0 is the cap center and indices 1 to N form the ring, which is the layout the
            // first ProceedGeneration iteration's offsets expect.
            Vector3[] vertices = new Vector3[Settings.WireVerticesPerSegment + 1];
            vertices[0] = firstPoint;
            currentVertexGroup.AddVertex(vertices[0], 0);
            currentVertexGroup.SetCenter(firstPoint);

            for (int i = 1; i < vertices.Length; i++)
            {
                float x = Settings.Diameter / 2.0f * Mathf.Sin(2 * Mathf.PI * i / Settings.WireVerticesPerSegment) +
                          firstPoint.x;
                float y = Settings.Diameter / 2.0f * Mathf.Cos(2 * Mathf.PI * i / Settings.WireVerticesPerSegment) +
                          firstPoint.y;
                float z = firstPoint.z;

                Vector3 directionFirstToSecond = secondPoint - firstPoint;
                Vector3 directionFirstToSecondNormalized = directionFirstToSecond.normalized;

                Quaternion rotation =
                    Quaternion.FromToRotation(Vector3.forward, directionFirstToSecondNormalized);

                Vector3 pointOnCircle = new Vector3(x, y, z);
                Vector3 rotatedPoint = rotation * (pointOnCircle - firstPoint) + firstPoint;
                vertices[i] = rotatedPoint;
                currentVertexGroup.AddVertex(vertices[i], i);
            }

            int[] triangleIndices = new int[Settings.WireVerticesPerSegment * 3];

            int index = 0;
            // Fan triangles (0, i+1, i+2) for i up to N − 2, then (0, N, 1) closes the circle,
            // giving N triangles in all.
            for (int i = 0; i < Settings.WireVerticesPerSegment - 1; i++)
            {
                triangleIndices[index] = 0;
                triangleIndices[index + 1] = i + 1;
                triangleIndices[index + 2] = i + 2;
                index += 3;
            }

            triangleIndices[index] = 0;
            triangleIndices[index + 1] = Settings.WireVerticesPerSegment;
            triangleIndices[index + 2] = 1;

            VertexGroups.Add(currentVertexGroup);

            referenceMesh.vertices = vertices;
            referenceMesh.triangles = triangleIndices;
        }

        private void CalculateUV(Mesh targetMesh)
        {
            Vector3[] vertices = targetMesh.vertices;
            Vector2[] uvValues = new Vector2[vertices.Length];

            for (int i = 0; i < vertices.Length; i++)
            {
                Vector3 vertex = vertices[i];

                // Cylindrical mapping around the object's Y axis: u is the angle of (x, z) wrapped
                // into [0, 1), and v is the height in diameters. Example: vertex (0, 1, 1) with
                // diameter 0.5 gives atan2(1, 0) = π/2, so u = 0.25 and v = 2.
                float u = Mathf.Atan2(vertex.z, vertex.x) / (2 * Mathf.PI);
                if (u < 0f)
                {
                    u++;
                }

                float v = vertex.y / Settings.Diameter;

                uvValues[i] = new Vector2(u, v);
            }

            targetMesh.uv = uvValues;
        }
    }
}
