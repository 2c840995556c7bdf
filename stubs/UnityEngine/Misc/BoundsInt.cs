// Stand-in for Unity's UnityEngine.BoundsInt (core module): integer box.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct BoundsInt : IEquatable<BoundsInt>
    {
        Vector3Int m_Position;
        Vector3Int m_Size;

        public BoundsInt(int xMin, int yMin, int zMin, int sizeX, int sizeY, int sizeZ)
        {
            m_Position = new Vector3Int(xMin, yMin, zMin);
            m_Size = new Vector3Int(sizeX, sizeY, sizeZ);
        }

        public BoundsInt(Vector3Int position, Vector3Int size) { m_Position = position; m_Size = size; }

        public Vector3Int position { get => m_Position; set => m_Position = value; }
        public Vector3Int size { get => m_Size; set => m_Size = value; }
        public int x { get => m_Position.x; set => m_Position.x = value; }
        public int y { get => m_Position.y; set => m_Position.y = value; }
        public int z { get => m_Position.z; set => m_Position.z = value; }
        public Vector3 center => new Vector3(x + m_Size.x / 2f, y + m_Size.y / 2f, z + m_Size.z / 2f);
        public Vector3Int min { get => new Vector3Int(xMin, yMin, zMin); set { xMin = value.x; yMin = value.y; zMin = value.z; } }
        public Vector3Int max { get => new Vector3Int(xMax, yMax, zMax); set { xMax = value.x; yMax = value.y; zMax = value.z; } }
        public int xMin { get => Math.Min(m_Position.x, m_Position.x + m_Size.x); set { int oldxmax = xMax; m_Position.x = value; m_Size.x = oldxmax - m_Position.x; } }
        public int yMin { get => Math.Min(m_Position.y, m_Position.y + m_Size.y); set { int oldymax = yMax; m_Position.y = value; m_Size.y = oldymax - m_Position.y; } }
        public int zMin { get => Math.Min(m_Position.z, m_Position.z + m_Size.z); set { int oldzmax = zMax; m_Position.z = value; m_Size.z = oldzmax - m_Position.z; } }
        public int xMax { get => Math.Max(m_Position.x, m_Position.x + m_Size.x); set => m_Size.x = value - m_Position.x; }
        public int yMax { get => Math.Max(m_Position.y, m_Position.y + m_Size.y); set => m_Size.y = value - m_Position.y; }
        public int zMax { get => Math.Max(m_Position.z, m_Position.z + m_Size.z); set => m_Size.z = value - m_Position.z; }

        public bool Contains(Vector3Int position)
            => position.x >= xMin && position.y >= yMin && position.z >= zMin && position.x < xMax && position.y < yMax && position.z < zMax;

        public void SetMinMax(Vector3Int minPosition, Vector3Int maxPosition) { min = minPosition; max = maxPosition; }

        public bool Equals(BoundsInt other) => m_Position == other.m_Position && m_Size == other.m_Size;
        public override bool Equals(object obj) => obj is BoundsInt b && Equals(b);
        public override int GetHashCode() => m_Position.GetHashCode() ^ (m_Size.GetHashCode() << 2);
        public static bool operator ==(BoundsInt lhs, BoundsInt rhs) => lhs.Equals(rhs);
        public static bool operator !=(BoundsInt lhs, BoundsInt rhs) => !lhs.Equals(rhs);
        public override string ToString() => $"Position: {m_Position}, Size: {m_Size}";
    }
}
