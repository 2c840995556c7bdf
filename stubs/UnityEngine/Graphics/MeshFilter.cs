// Stand-in for Unity's UnityEngine.MeshFilter (core module): holds the mesh of a GameObject; .mesh gives the object its own copy on first use.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        Mesh m_Mesh;
        bool m_Owned;

        internal override void CopyEngineStateFrom(Component source)
        {
            base.CopyEngineStateFrom(source);
            m_Owned = false;
        }

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set { m_Mesh = value; m_Owned = false; }
        }

        public Mesh mesh
        {
            get
            {
                if (m_Mesh == null)
                {
                    m_Mesh = new Mesh();
                    m_Owned = true;
                }
                else if (!m_Owned)
                {
                    var copy = Object.Instantiate(m_Mesh);
                    copy.name = m_Mesh.name + " Instance";
                    m_Mesh = copy;
                    m_Owned = true;
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Owned = true; }
        }
    }
}
