/*
 * Records one submesh of a mesh: its position in the submesh list, the start and count of its
 * range in the mesh's index list, and its topology. PeldevikMesh builds one per submesh from
 * Unity's descriptor, serializes them as an array, and turns each back into a SubMeshDescriptor
 * when rebuilding.
 */
using CalriNia.VeldeLin.Definitions.Serialization;
using CalriNia.Services.MultiUser;
using System;
using UnityEngine;
using UnityEngine.Rendering;

namespace CalriNia.Peldevik
{
    public class PeldevikSubMesh : IPeldevikSerializable, ISynchronizable
    {
        public int Version { get; set; }

        /// <summary>
        /// A public field that any code can change, unlike the properties below, which only the
        /// constructor and FromBytes set.
        /// </summary>
        public int SubMeshIndex;
        public int StartIndex { get; private set; }
        /// <summary>
        /// Counts indices, not triangles; for example, 12 indices with triangle topology describe 4
        /// triangles.
        /// </summary>
        public int SubMeshIndexCount { get; private set; }

        public MeshTopology MeshTopology { get; private set; }


        public PeldevikSubMesh(PeldevikVersion version, int subMeshIndex, int startIndex, int subMeshIndexCount, MeshTopology meshTopology, int[] completeIndices)
        {
            Version = version.PeldevikSubMeshVersion;
            var currentVersion = Version;
            SubMeshIndex = subMeshIndex;
            StartIndex = startIndex;
            SubMeshIndexCount = subMeshIndexCount;
            MeshTopology = meshTopology;
        }

        public PeldevikSubMesh() { }

        public byte[] ToBytes(BinarySerializationProvider serializationProvider)
        {
            var versionBuffer = serializationProvider.ToBytes(Version);
            var currentVersion = Version;

            var subMeshIndexBuffer = serializationProvider.ToBytes(SubMeshIndex);
            var startIndexBuffer = serializationProvider.ToBytes(StartIndex);
            var countIndexBuffer = serializationProvider.ToBytes(SubMeshIndexCount);
            var topologyBuffer = serializationProvider.ToBytes(MeshTopology);

            // The order here is the byte layout; FromBytes reads the five values in exactly this
            // order.
            var byteBuffer = new ByteBuffer(
                versionBuffer,
                subMeshIndexBuffer,
                startIndexBuffer,
                countIndexBuffer,
                topologyBuffer);

            return byteBuffer.Array;
        }

        public void FromBytes(BinarySerializationProvider serializationProvider, ref ArraySegment<byte> bytes)
        {
            Version = serializationProvider.ReadInt(ref bytes);
            var currentVersion = Version;

            SubMeshIndex = serializationProvider.ReadInt(ref bytes);
            StartIndex = serializationProvider.ReadInt(ref bytes);
            SubMeshIndexCount = serializationProvider.ReadInt(ref bytes);
            MeshTopology = serializationProvider.ReadEnum<MeshTopology>(ref bytes);
        }
    }
}
