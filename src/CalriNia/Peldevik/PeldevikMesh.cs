/*
 * Captures a Unity Mesh's geometry (vertices, indices with their format, submesh ranges, normals,
 * tangents, colors and two UV sets) into plain arrays that can be written to bytes and turned back
 * into a Mesh. The constructor copies everything from a live mesh, and ToBytes and FromBytes write
 * and read the fields in one fixed order. CreateMesh rebuilds a new Mesh from whatever the fields
 * hold, so it works the same after construction or after FromBytes.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;

namespace CalriNia.Peldevik
{
    public class PeldevikMesh : PeldevikAsset
    {
        public override int Version { get; set; }

        public override int AssetId { get; set; }
        public override string Name { get; set; }

        /// <summary>
        /// Private auto-properties, filled either by the constructor or by FromBytes; CreateMesh
        /// only reads them.
        /// </summary>
        private Vector3[] _vertices { get; set; }
        private Vector3[] _normals { get; set; }
        private Vector4[] _tangents { get; set; }
        private int[] _indices { get; set; }
        private IndexFormat _indexFormat { get; set; }

        /// <summary>
        /// Kept beside _subMeshes and serialized separately; CreateMesh sets the Mesh's submesh
        /// count from it and then applies every descriptor in _subMeshes.
        /// </summary>
        private int _subMeshCount { get; set; }
        private PeldevikSubMesh[] _subMeshes { get; set; }

        private Color[] _vertexColors { get; set; }
        private Vector2[] _uvLayout1 { get; set; }
        private Vector2[] _uvLayout2 { get; set; }

        public PeldevikMesh() { }

        public PeldevikMesh(string alternativeName, Mesh mesh, int assetId, PeldevikVersion version) 
        {
            Version = version.PeldevikMeshVersion;

            var currentVersion = Version;

            AssetId = assetId;
            Name = mesh.name;

            // Falls back to alternativeName when the mesh is unnamed; for example, an empty
            // mesh.name with alternativeName "Part" gives Name "Part".
            if (string.IsNullOrEmpty(Name))
                Name = alternativeName;
            
            _vertices = mesh.vertices;
            _indexFormat = mesh.indexFormat;
            // CreateMesh applies the submesh ranges stored below to this index list.
            _indices = mesh.triangles;

            _subMeshCount = mesh.subMeshCount;
            _subMeshes = new PeldevikSubMesh[_subMeshCount];

            for (int i = 0; i < _subMeshCount; i++)
            {
                var subMeshData = mesh.GetSubMesh(i);
                // Each submesh keeps its own index, start, count and topology so CreateMesh can
                // restore the ranges exactly.
                _subMeshes[i] = new PeldevikSubMesh(version, i,subMeshData.indexStart, subMeshData.indexCount, subMeshData.topology, _indices);
            }

            _normals = mesh.normals;
            _tangents = mesh.tangents;
            _vertexColors = mesh.colors;
            _uvLayout1 = mesh.uv;
            _uvLayout2 = mesh.uv2;
           
        }

        public Mesh CreateMesh()
        {
            var mesh = new Mesh();

            var currentVersion = Version;

            mesh.name = Name;

            // Vertices come first because Unity checks the index values set below against the
            // vertex count.
            mesh.SetVertices(_vertices);
            mesh.colors = _vertexColors;
            // The index format must be set before the triangles; with 16-bit indices, a mesh with
            // more than 65535 vertices could not take its index list.
            mesh.indexFormat = _indexFormat;
            mesh.uv = _uvLayout1;
            mesh.uv2 = _uvLayout2;
            mesh.triangles = _indices;
            // Setting triangles leaves one submesh holding all indices; raising the count and then
            // applying each descriptor splits them back into the saved ranges.
            mesh.subMeshCount = _subMeshCount;

            foreach (var subMesh in _subMeshes)
            {
                var subMeshDescriptor = new SubMeshDescriptor(subMesh.StartIndex, subMesh.SubMeshIndexCount, subMesh.MeshTopology);
                mesh.SetSubMesh(subMesh.SubMeshIndex, subMeshDescriptor);
            }

            // Normals and tangents are set last, once the vertex count is fixed, and their lengths
            // must match it.
            mesh.normals = _normals;
            mesh.tangents = _tangents;

            return mesh;
        }

        public override byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var versionBuffer = serializationProvider.ToBytes(Version);
            var currentVersion = Version;

            var idBuffer = serializationProvider.ToBytes(AssetId);
            var nameBuffer = serializationProvider.ToBytes(Name);
            var vertexBuffer = serializationProvider.ToBytes(_vertices);
            var indexFormatBuffer = serializationProvider.ToBytes(_indexFormat);
            var indexBuffer = serializationProvider.ToBytes(_indices);

            var subMeshCountBuffer = serializationProvider.ToBytes(_subMeshCount);
            var subMeshBuffer = serializationProvider.ToBytes(_subMeshes.ToArray());

            var normalBuffer = serializationProvider.ToBytes(_normals);
            var tangentBuffer = serializationProvider.ToBytes(_tangents);
            var vertexColorBuffer = serializationProvider.ToBytes(_vertexColors);
            var uvLayout1Buffer = serializationProvider.ToBytes(_uvLayout1);
            var uvLayout2Buffer = serializationProvider.ToBytes(_uvLayout2);


            // The field order here is the byte layout and must mirror the read order in FromBytes.
            var byteBuffer = new ByteBuffer(
                versionBuffer,
                idBuffer,
                nameBuffer,
                vertexBuffer,
                indexFormatBuffer,
                indexBuffer,
                subMeshCountBuffer,
                subMeshBuffer,
                normalBuffer,
                tangentBuffer,
                vertexColorBuffer,
                uvLayout1Buffer,
                uvLayout2Buffer);

            return byteBuffer.Array;
        }

        public override void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            Version = serializationProvider.ReadInt(ref bytes);

            var currentVersion = Version;

            AssetId = serializationProvider.ReadInt(ref bytes);
            Name = serializationProvider.ReadString(ref bytes);
            _vertices = serializationProvider.ReadVector3Array(ref bytes);
            _indexFormat = serializationProvider.ReadEnum<IndexFormat>(ref bytes);
            _indices = serializationProvider.ReadIntArray(ref bytes);
            _subMeshCount = serializationProvider.ReadInt(ref bytes);
            // Reads back the submesh records; _subMeshCount, read just before, is not checked
            // against this array's length.
            _subMeshes = serializationProvider.ReadSynchronizableArray<PeldevikSubMesh>(ref bytes);
            _normals = serializationProvider.ReadVector3Array(ref bytes);
            _tangents = serializationProvider.ReadVector4Array(ref bytes);
            _vertexColors = serializationProvider.ReadColorArray(ref bytes);
            _uvLayout1 = serializationProvider.ReadVector2Array(ref bytes);
            _uvLayout2 = serializationProvider.ReadVector2Array(ref bytes);
        }
    }
}
