// Stand-in for Unity's UnityEngine.LineRenderer (core module): the line's points and style kept as data; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class LineRenderer : Renderer
    {
        List<Vector3> m_Positions = new List<Vector3> { Vector3.zero, new Vector3(0, 0, 1) };

        public int positionCount
        {
            get => m_Positions.Count;
            set
            {
                if (value < 0) value = 0;
                while (m_Positions.Count < value) m_Positions.Add(Vector3.zero);
                if (m_Positions.Count > value) m_Positions.RemoveRange(value, m_Positions.Count - value);
            }
        }

        [Obsolete] public int numPositions { get => positionCount; set => positionCount = value; }

        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public AnimationCurve widthCurve { get; set; } = AnimationCurve.Constant(0, 1, 1);
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public Gradient colorGradient { get; set; } = new Gradient();
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public int numCornerVertices { get; set; }
        public int numCapVertices { get; set; }
        public LineAlignment alignment { get; set; }
        public LineTextureMode textureMode { get; set; }
        public Vector2 textureScale { get; set; } = Vector2.one;
        public float shadowBias { get; set; }
        public bool generateLightingData { get; set; }
        public bool applyActiveColorSpace { get; set; } = true;
        public SpriteMaskInteraction maskInteraction { get; set; }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= m_Positions.Count) throw new ArgumentOutOfRangeException(nameof(index));
            m_Positions[index] = position;
        }

        public Vector3 GetPosition(int index) => m_Positions[index];

        public void SetPositions(Vector3[] positions)
        {
            for (int i = 0; i < Math.Min(positions.Length, m_Positions.Count); i++) m_Positions[i] = positions[i];
        }

        public int GetPositions(Vector3[] positions)
        {
            int n = Math.Min(positions.Length, m_Positions.Count);
            for (int i = 0; i < n; i++) positions[i] = m_Positions[i];
            return n;
        }

        public void SetWidth(float start, float end) { startWidth = start; endWidth = end; }
        public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
        public void SetVertexCount(int count) => positionCount = count;

        /// <summary>
        /// Empty, so the positions are left as they are; Unity removes points that lie within
        /// tolerance of the line.
        /// </summary>
        public void Simplify(float tolerance) { }

        public void BakeMesh(Mesh mesh, bool useTransform = false) => BakeMesh(mesh, Camera.main, useTransform);

        /// <summary>
        /// Camera, useTransform, widths and colors are ignored: the points become vertices joined
        /// by line-topology index pairs, so three points give indices 0,1,1,2, whereas Unity bakes
        /// the line's triangle geometry.
        /// </summary>
        public void BakeMesh(Mesh mesh, Camera camera, bool useTransform = false)
        {
            if (mesh == null) return;
            mesh.Clear();
            mesh.vertices = m_Positions.ToArray();
            var idx = new List<int>();
            for (int i = 0; i + 1 < m_Positions.Count; i++) { idx.Add(i); idx.Add(i + 1); }
            mesh.SetIndices(idx.ToArray(), MeshTopology.Lines, 0);
        }

        internal override Bounds LocalDrawBounds
        {
            get
            {
                if (m_Positions.Count == 0) return default;
                var b = new Bounds(m_Positions[0], Vector3.zero);
                foreach (var p in m_Positions) b.Encapsulate(p);
                return b;
            }
        }
    }

    public enum LineAlignment { View = 0, TransformZ = 1, Local = 1 }

    public enum LineTextureMode { Stretch = 0, Tile = 1, DistributePerSegment = 2, RepeatPerSegment = 3, Static = 4 }

    public enum SpriteMaskInteraction { None = 0, VisibleInsideMask = 1, VisibleOutsideMask = 2 }
}
