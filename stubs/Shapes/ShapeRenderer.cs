// Stand-in for Shapes' ShapeRenderer (vector shape rendering library): the component base with colour, mesh and renderer; no drawing.
using UnityEngine;

namespace Shapes
{
    [ExecuteAlways]
    public abstract class ShapeRenderer : MonoBehaviour
    {
        [SerializeField] private Color color = Color.white;

        /// <summary>Set when a shape property changed and the mesh has not been rebuilt yet.</summary>
        public bool meshOutOfDate = true;

        private Mesh _mesh;
        private MeshRenderer _renderer;

        public Color Color
        {
            get => color;
            set => color = value;
        }

        public Mesh Mesh => _mesh ??= new Mesh { name = GetType().Name };

        public MeshRenderer rnd => _renderer != null ? _renderer : _renderer = GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>();

        /// <summary>Rebuilds the mesh bounds from the shape when it changed (or always when forced).</summary>
        public void UpdateMesh(bool force = false)
        {
            if (!force && !meshOutOfDate) return;
            Mesh.bounds = GetBounds();
            rnd.bounds = new Bounds(transform.TransformPoint(Mesh.bounds.center), Vector3.Scale(Mesh.bounds.size, transform.lossyScale));
            meshOutOfDate = false;
        }

        /// <summary>Local-space bounds of the shape.</summary>
        protected abstract Bounds GetBounds();

        protected void MarkDirty() => meshOutOfDate = true;
    }
}
