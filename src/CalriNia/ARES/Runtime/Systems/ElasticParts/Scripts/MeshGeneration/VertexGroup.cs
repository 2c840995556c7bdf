/*
 * Collects vertex positions paired with their mesh indices, in insertion order and with duplicates
 * kept, and derives a centre from them. A centre passed to SetCenter takes over for good:
 * CalculateCenter then leaves it alone, and nothing clears the flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalriNia.ARES.Runtime.Systems.ElasticParts.Scripts.MeshGeneration
{
    [Serializable]
    public class VertexGroup
    {
        private List<(Vector3 vertex, int index)> verticesData;
        private Vector3 center;
        private bool hasManualCenter;

        public Vector3 Center => center;

        public IEnumerable<(Vector3 vertex, int index)> VerticesData => verticesData;

        public VertexGroup()
        {
            verticesData = new List<(Vector3 vertex, int index)>();
        }

        public bool AddVertex(Vector3 vertex, int vertexIndex)
        {
            verticesData.Add((vertex, vertexIndex));
            return true;
        }

        public void SetCenter(Vector3 newCenter)
        {
            center = newCenter;
            hasManualCenter = true;
        }

        public void CalculateCenter()
        {
            if (hasManualCenter)
            {
                return;
            }

            // Plain average of the stored positions; with no vertices this is zero over zero and
            // the centre becomes NaN.
            var vertex = Vector3.zero;
            foreach (var (vertex1, _) in verticesData)
            {
                vertex += vertex1;
            }

            center = vertex / verticesData.Count;
        }

        public void Merge(VertexGroup vertexGroup)
        {
            // Appends copies of the other group's entries without recomputing the centre; merging
            // a group into itself throws, because its own list grows while it is enumerated.
            foreach (var (vertex, index) in vertexGroup.VerticesData)
            {
                verticesData.Add((vertex, index));
            }
        }
    }
}
